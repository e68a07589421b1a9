using UnityEngine;

/// <summary>
/// The glow behind a pickup, coloured by its rarity and slowly turning.
/// </summary>
public class PickupShine : MonoBehaviour
{
	[Tooltip("One colour per rarity, in PickupRarity order")]
	public Color[] m_rarityColours;

	[Tooltip("Degrees per second")]
	public float m_rotateSpeed = 30f;

	float m_angle;

	void Update()
	{
		m_angle += m_rotateSpeed * Time.deltaTime;
		transform.localRotation = Quaternion.Euler(0f, 0f, m_angle);
	}

	public void Setup(PickupRarity rarity)
	{
		if (m_rarityColours == null || (int)rarity >= m_rarityColours.Length)
		{
			return;
		}

		// Each sprite keeps its own alpha.
		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>(true);
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = AWUtils.SetAlpha(m_rarityColours[(int)rarity], sprites[i].color.a);
		}
	}
}
