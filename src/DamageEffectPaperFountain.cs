/*
 * Spawns a random number of debris objects when hit, with an optional chance gate, launch force
 * and palette tint. Start marks the spawner as money-spawning from name checks and can fire it at
 * once. TakeDamage rolls the chance, then rolls the amount, then instantiates the prefab under the
 * current room root and launches any DebrisBounce on it. Finally it can hide this sprite or
 * destroy this object.
 */
using UnityEngine;

public class DamageEffectPaperFountain : DamageEffect
{
	public GameObject PaperPrefab;

	public int AmountToSpawnMin;

	public int AmountToSpawnMax;

	[Range(0f, 1f)]
	public float ChanceOfSpawn = 1;

	[Tooltip("Can this paper fountain fire more than once?")]
	public bool Repeatable;

	[Tooltip("Should this fire immediately? (Probably only if it's under a DestructionObject)")]
	public bool FireOnAwake;

	[Tooltip("Should this colourise the debris objects it spawns?")]
	public bool ColouriseDebris;

	public Vector2 LaunchVectorMin;

	public Vector2 LaunchVectorMax;

	public bool SwitchOffSpriteRendererOnFire;

	public bool DestroyGameObjectOnFire;

	[Tooltip("Does this spawn money? (Will also make a guess at this)")]
	public bool _isMoneySpawning = false;

	/// <summary>
	/// Set only when a call gets past the chance roll, so a failed roll leaves a non-repeatable
	/// spawner able to fire again.
	/// </summary>
	private bool _hasFired;


	#region Unity Functions
	protected override void Start()
	{
		if(!_isMoneySpawning)
		{
			if(gameObject.name == "moneySpawner")
			{
				_isMoneySpawning = true;
			}

			if(PaperPrefab != null && PaperPrefab.name == "pickupCash")
			{
				_isMoneySpawning = true;
			}
		}

		if(FireOnAwake)
		{
			this.TakeDamage();
		}
	}
	#endregion

	#region Public Functions
	public override void TakeDamage ()
	{
		if(this._hasFired && !Repeatable)
		{
			return;
		}

		float randNum = Random.Range(0f, 1f);

		if (_isMoneySpawning)
		{
			// Luck lowers the roll. A modifier of 0.2 turns a roll of 0.9 into 0.7, which passes a
			// chance of 0.75.
			randNum -= PlayerControls.Instance.LuckModifier;
		}

		if(randNum > this.ChanceOfSpawn)
		{
			return;
		}

		randNum = Random.Range(0f, 1f);

		if (_isMoneySpawning)
		{
			// Here luck raises the roll instead, which pushes the amount toward the maximum and
			// can take it past the maximum.
			randNum += PlayerControls.Instance.LuckModifier;
		}

		// Maps the roll across the range. For example, with min 2, max 6 and a roll of 0.6, the
		// amount is round(2.4) + 2 = 4.
		int amountToSpawn = Mathf.RoundToInt((this.AmountToSpawnMax-this.AmountToSpawnMin) * randNum) + this.AmountToSpawnMin;

		if(PaperPrefab != null)
		{
			for(int i = 0; i < amountToSpawn; i++)
			{
				GameObject paperInsance = Instantiate(this.PaperPrefab, this.transform.position, this.transform.rotation);
				paperInsance.transform.SetParent(GameGlobals.Instance.CurrentRoom.RootTransform());

				DebrisBounce debrisBounce = paperInsance.GetComponent<DebrisBounce>();
				if(debrisBounce)
				{
					Vector2 launchForce = new Vector2(Random.Range(LaunchVectorMin.x, LaunchVectorMax.x), Random.Range(LaunchVectorMin.y, LaunchVectorMax.y));

					if(this.ColouriseDebris)
					{
						// Tints each piece with a random colour from the current room's palette.
						debrisBounce.Launch(this.transform.position, launchForce, GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.Palette.Assets[Random.Range(0, GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.Palette.Assets.Length)]);
					}
					else
					{
						debrisBounce.Launch(this.transform.position, launchForce, Color.white);
					}
				}
			}
		}

		if(SwitchOffSpriteRendererOnFire)
		{
			SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();

			if(spriteRenderer)
			{
				spriteRenderer.enabled = false;
			}
		}

		if(DestroyGameObjectOnFire)
		{
			// Unity destroys the object at the end of the frame, so the flag below is still set.
			Destroy(this.gameObject);
		}

		this._hasFired = true;
	}
	#endregion
}
