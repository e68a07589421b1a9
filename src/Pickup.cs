/*
 * A collectible item placed in a room: touching it either applies its effects at once or moves it
 * into the player's inventory. Start builds or finds its visuals, and may wrap the item in a shell
 * that blocks collection until RoomCleared opens it. Update pulls the item toward the player when
 * the magnet bonus is active, and OnTriggerStay2D pulls it toward a vacuum. Bind, SetShell,
 * SetCollectDelay and any assignment of Rarity need to happen before Start, which reads them once.
 */
using DarkTonic.MasterAudio;
using System.Collections.Generic;
using UnityEngine;

public class Pickup : MonoBehaviour
{
	////////////////////////////////////////
	// Inspector vars
	////////////////////////////////////////

	[SerializeField]
	GameObject _shell;

	/// <summary>
	/// Start overwrites this with the spawned shell's component when it creates a shell. Update and
	/// RoomCleared both rely on it whenever HasShell is true.
	/// </summary>
	[SerializeField]
	PickupShell _shellScript;

	////////////////////////////////////////
	// Public inspector
	////////////////////////////////////////

	public Sprite Icon;
	
	/// <summary>
	/// When false, a child named "Sprite" must already exist under this transform, or Start throws.
	/// A child named "ItemSparklingGlowYellow" is used as the shine if present.
	/// </summary>
	public bool GenerateSubObjects = true;

	/// <summary>
	/// OnTouch also sets this for health items when auto-use conditions are met, so it is not only
	/// an inspector choice.
	/// </summary>
	public bool AutoUse;

	////////////////////////////////////////
	// Internal vars
	////////////////////////////////////////

	public PickupSpawn Spawn { get; private set; }

	[Header("Debug")]
	[SerializeField]
	int _inventorySlot = -1;
	
	CircleCollider2D _collision;
	GameObject _visibleBit;
	GameObject _shine;
	
	/// <summary>
	/// Seconds left before OnTouch accepts the item. Update counts it down only while the item is
	/// out of inventory and unshelled, and the magnet waits until it reaches zero.
	/// </summary>
	float m_canCollectTimer;

	public int InventorySlot
	{
		get { return _inventorySlot; }
		set { _inventorySlot = value; }
	}
	
	public bool IsInInventory
	{
		get
		{
			if (InventorySlot != -1)
			{
				return true;
			}
			
			return false;
		}
	}

	public PickupID ID { get; set; }
	public int RecoveryValue { get; set; }

	public PickupRarity Rarity { get; set; }

	public bool HasShell { get; private set; }

	/// <summary>
	/// DoUse resets this, and each PickupEffect sets it to report whether its use had an effect.
	/// </summary>
	public bool DidSomething { get; set; }

	public bool IsHealthItem { get; private set; }

	////////////////////////////////////////
	// Setup
	////////////////////////////////////////

	void Awake()
	{
	}

	void Start()
	{
		if (GenerateSubObjects)
		{
			// sprite

			_visibleBit = new GameObject("Sprite");
			SpriteRenderer sr = _visibleBit.AddComponent<SpriteRenderer>();
			sr.sprite = Icon;
			_visibleBit.transform.SetParent(transform);
			_visibleBit.transform.localPosition = new Vector3(0, 6, 0);
			_visibleBit.transform.localScale = new Vector3(0.5f, 0.5f, 1);		// this scales it down to 50%!
		}
		else
		{
			_visibleBit = transform.Find("Sprite").gameObject;
		}

		// collider

		_collision = GetComponent<CircleCollider2D>();

		// glow

		if (GenerateSubObjects)
		{
			// create shine
			_shine = Instantiate(PickupManager.Instance.m_pickupShine, transform.position, transform.rotation);
			_shine.transform.SetParent(transform);
			_shine.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);
			_shine.transform.localScale = new Vector3(35.0f, 35.0f, 35.0f);

			// get script
			PickupShine script = _shine.GetComponent<PickupShine>();
			// Rarity is passed to the shine only here, so changing it after Start has no visual
			// effect.
			script.Setup(Rarity);

			// do we have a box
			
			if (HasShell)
			{
				// create shell
				_shell = Instantiate(PickupManager.Instance.m_shell, transform.position, transform.rotation);
				_shell.transform.SetParent(transform);
				_shell.transform.localPosition = new Vector3(0.0f, -13.0f, 0.0f);
				_shell.transform.localScale = Vector3.one;

				// get script
				_shellScript = _shell.GetComponent<PickupShell>();

				// put the glow back onto the object in pickup 'pre pickup mode'
				_shine.SetActive(false);
			}
		}
		else if (transform.Find("ItemSparklingGlowYellow"))
		{
			_shine = transform.Find("ItemSparklingGlowYellow").gameObject;
		}

		if (GetComponent<PickupEffect_Health>() != null)						// it's a health item
		{
			IsHealthItem = true;												// auto use me
		}

		// A cash pickup left at the enum's zero value becomes NONE, which also suppresses the
		// per-use log in DoUse.
		if (GetComponent<PickupEffect_Cash>() != null && ID == default(PickupID))	// guess
		{
			ID = PickupID.NONE;
		}

		// This handles items that already have a slot before Start. It must come after _visibleBit
		// and _collision are set, because PrepareForInventory uses both.
		if (IsInInventory)
		{
			PrepareForInventory();
		}
	}

	////////////////////////////////////////
	// Update
	////////////////////////////////////////

	private void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())									// bail if not playing
		{
			return;
		}

		if (IsInInventory)
		{
			return;
		}

		if (HasShell)
		{
			// Each frame, the sprite follows the shell's holder instead of sitting at its local
			// offset.
			_visibleBit.transform.position = _shellScript.m_itemHolder.position;		// move with holder
			return;
		}

		if (m_canCollectTimer > 0.0f)
		{
			m_canCollectTimer -= Time.deltaTime;
		}
		else
		{
			if (BonusState.Instance.m_Data.PickupMagnet &&
				PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol &&
				ID != PickupID.BerylSoul)
			{
				// At 120 units per second and 60 frames per second, the item closes about 2 units
				// each frame.
				transform.position = Vector2.MoveTowards(transform.position, PlayerControls.Instance.transform.position, 120.0f * Time.deltaTime);
			}
		}
	}

	protected virtual void OnTriggerStay2D(Collider2D coll)
	{
		if (HasShell)
		{
			return;
		}

		// pickup your vacuum
		if (coll.gameObject.CompareTag("vacuum") && ID != PickupID.BerylSoul)
		{
			// Speed scales with the bonus multiplier: for example, 1.5 gives 150 units per second.
			transform.position = Vector2.MoveTowards(transform.position, coll.transform.position, 100.0f * Time.deltaTime * BonusState.Instance.m_Data.VacuumPowerMultiplier);
		}
	}
	
	////////////////////////////////////////
	// Methods
	////////////////////////////////////////

	public void Bind(PickupSpawn spawn)
	{
		Spawn = spawn;	
	}

	/// <summary>
	/// This only creates a shell if it is called before Start, and only when GenerateSubObjects is
	/// true.
	/// </summary>
	public void SetShell()
	{
		HasShell = true;
	}

	public void SetCollectDelay(float Delay)
	{
		m_canCollectTimer = Delay;
	}

	public void SetCashValue(int CashAmount)
	{
		PickupEffect_Cash Value = GetComponent<PickupEffect_Cash>();
		if (Value != null)
		{
			Value.CashReward = CashAmount;
		}
		else
		{
			Debug.LogWarning("Trying to set cash value on a non-cash pickup");
		}
	}
	
	public void OnTouch(Transform playerTransform)																	// collect me
	{
		if (m_canCollectTimer > 0.0f)
		{
			return;
		}

		if (HasShell)
		{
			return;
		}

		// All four conditions must hold before a health item is used immediately instead of being
		// stored.
		if (IsHealthItem &&																							// if it's a health item
		    SaveManager.Save.Options.m_AutoUseHealth &&																// and our settings is to autouse it
		    PlayerControls.Instance.Lives < BonusState.Instance.m_Data.MaxLives &&									// and we are not full health
		    PlayerControls.Instance.Inventory.AnyFreeSlots())														// and we have a free slot to boot
		{
			AutoUse = true;																							// now it can be an auto use item
		}

		if (AutoUse)
		{
			// If no effect reports success, the item stays in the world and can be retried on the
			// next touch.
			if (DoUse(playerTransform))
			{
				if (Spawn != null)
				{
					Spawn.collected = true;
					GameGlobals.Instance.CurrentRoom.OnSpecialItemCollected();
				}

				Destroy(gameObject);
			}
		}
		else if (PlayerControls.Instance.Inventory.TryAdd(gameObject))
		{
			AudioManager.Instance.PlayCollectItem(playerTransform.position);

			// The speech bubble appears only when the value returned for this ID is below 2.
			if (StatManager.Instance.RegisterItemCollected(ID) < 2.0f)
			{
				PlayerControls.Instance.MakeSpeechBubble(SpeechBubble.SpeechType.ST_PlayerNewItem);
			}

			// TryAdd must already have set InventorySlot, otherwise PrepareForInventory only logs
			// a warning.
			PrepareForInventory();
		}
		else																										// inventory full
		{
			PlayerInventoryHUD.Instance.FlashFullInventory();														// flash in full
		}
	}

	/// <summary>
	/// Every attached PickupEffect runs in component order, and the result is true if any of them
	/// set DidSomething.
	/// </summary>
	public bool DoUse(Transform playerTransform)														// called from pickup manager when game wants to know if pickup was sensible
	{
		DidSomething = false;																			// our own flag to say we did something

		PickupEffect[] script = GetComponents<PickupEffect>();											// multiple attributes
		if (script.Length > 0)
		{
			for (int i = 0; i < script.Length; i++)
			{
				script[i].DoUse(this, playerTransform);
			}
		}
		else
		{
			Debug.LogWarning("Pickup " + ID + " has no PickupEffects");
		}

		if (ID != PickupID.NONE)
		{
			Debug.Log("Used pickup " + ID + " and result was " + DidSomething);
		}

		return DidSomething;															// did a mortal thing?
	}

	/// <summary>
	/// Unshelled pickups ignore this call. For shelled ones, it restores the sprite offset Start
	/// uses, re-enables the collider and clears HasShell, so Update and OnTouch treat the item
	/// normally.
	/// </summary>
	public void RoomCleared()
	{
		if (!HasShell)
		{
			return;
		}

		_visibleBit.transform.localPosition = new Vector3(0.0f, 6.0f, 0.0f);
		_shellScript.Clear();
		_collision.enabled = true;
		_shine.SetActive(true);
		HasShell = false;
	}

	////////////////////////////////////////
	// Inventory
	////////////////////////////////////////

	void PrepareForInventory()
	{
		if (!IsInInventory)
		{
			Debug.LogWarning("Prepping pickup " + ID + " for inventory, but it's not in inventory");
			return;
		}

		// Marking the spawn here means stored items count as collected just like auto-used ones.
		if (Spawn != null)
		{
			Spawn.collected = true;
			GameGlobals.Instance.CurrentRoom.OnSpecialItemCollected();
		}

		// The shine is destroyed rather than hidden, and this check skips the call when there is
		// no shine.
		if (_shine)
		{
			GameObject.Destroy(_shine);
		}

		_visibleBit.SetActive(false);
		_collision.enabled = false;
		// The hidden, collider-less pickup is parented under PickupManager while it is held.
		transform.SetParent(PickupManager.Instance.transform);
	}
}
