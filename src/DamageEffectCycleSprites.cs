/*
 * Steps a sprite through a damage sequence as health falls. Start seeds a reference health from
 * the collision's starting health. Each TakeDamage compares the collision's current health with
 * half of that reference, and on a match it shows the next sprite, enables the matching object and
 * stores the current health as the new reference.
 */
using UnityEngine;

public class DamageEffectCycleSprites : DamageEffect
{
	[Tooltip("BulletCollision to get data from")]
	public BulletCollision bulletCollision;
	public SpriteRenderer TargetSpriteRenderer;

	[Tooltip("Will cycle through sprites depending on their percentage of health left")]
	public Sprite[] damageSprites;

	[Tooltip("Enable any GameObjects with each sprite cycle?")]
	public GameObject[] enableObjects;

	private int m_spriteCount;
	private float m_currentHealth;
	#region Unity Functions

	protected override void Start()
	{
		if(TargetSpriteRenderer == null)
		{
			TargetSpriteRenderer = this.gameObject.GetComponent<SpriteRenderer>();
		}

		m_currentHealth = bulletCollision.StartHealth;
	}
	#endregion

	#region Public Functions
	public override void TakeDamage()
	{
		// Example: with a start of 100, a hit leaving 40 shows stage 0, and the next stage then
		// needs 20 or less.
		if(bulletCollision.m_health <= m_currentHealth/2)
		{
			m_currentHealth = bulletCollision.m_health;
			// Bounds checks let the sequence run past either array without error; the counter
			// still advances.
			if(m_spriteCount < damageSprites.Length)
			{
				TargetSpriteRenderer.sprite = damageSprites[m_spriteCount];
			}


			if(enableObjects != null && m_spriteCount < enableObjects.Length)
			{
				enableObjects[m_spriteCount].SetActive(true);
			}

			m_spriteCount++;
		}
	}
	#endregion
}
