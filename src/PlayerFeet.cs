/*
 * Tracks the surface under the player's feet from trigger contacts. Each contact with a layer-24
 * or layer-27 object refills a frame counter to m_resetValue, and Update counts it down. Slime or
 * ice therefore stays true while contacts keep arriving and clears a few frames after they stop.
 * SetAlwaysIcy adds a timed icy state that drives a HUD indicator. Layer-28 contacts pass
 * environment damage through m_hitbox unless the player is a ghost.
 */
using UnityEngine;

public class PlayerFeet : MonoBehaviour
{
	public bool Slime { get; private set; }

	public bool Ice
	{
		get
		{
			// Ice is true from either a recent surface contact or a running SetAlwaysIcy timer.
			return this.m_icy || this.m_icyTimer > 0f;
		}
	}

	private void Start()
	{
		this._basePos = base.transform.localPosition;
		this._playerBase = base.transform.parent.GetComponent<PlayerBase>();
	}

	private void Update()
	{
		// All counters and the timer pause while the game is not in play.
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}
		// With m_resetValue 3, the counter goes 3, 2, 1, 0 across the next three played frames
		// without contact, and Slime turns false on the third.
		if (this.m_slimeCount > 0)
		{
			this.m_slimeCount--;
			if (this.m_slimeCount <= 0)
			{
				this.Slime = false;
			}
		}
		if (this.m_iceCount > 0)
		{
			this.m_iceCount--;
			if (this.m_iceCount <= 0)
			{
				this.m_icy = false;
			}
		}
		if (this.m_icyTimer > 0f)
		{
			this.m_icyTimer -= Time.deltaTime;
			if (this.m_icyTimer <= 0f)
			{
				// Only the HUD needs switching off here, because Ice already reads false once the
				// timer is at or below zero.
				this.m_icyEffectHUD.TurnOff();
			}
		}
	}

	private void LateUpdate()
	{
		base.transform.localPosition = this._basePos;
	}

	private void OnTriggerEnter2D(Collider2D Coll)
	{
		this.Collision(Coll.gameObject);
	}

	private void OnTriggerStay2D(Collider2D Coll)
	{
		this.Collision(Coll.gameObject);
	}

	public void SetAlwaysIcy(float Time)
	{
		this.m_icyTimer = Time;
		// The HUD entry is fetched on first use and reused, so a later call restarts both the
		// timer and the indicator.
		if (this.m_icyEffectHUD == null)
		{
			this.m_icyEffectHUD = BonusEffectPanelHUD.Instance.GetBonusEffectHUD(BonusEffectItemType.IcyFloor);
		}
		this.m_icyEffectHUD.TurnOn(Time);
	}

	private void Collision(GameObject go)
	{
		if (go.layer == 24)
		{
			this.m_slimeCount = this.m_resetValue;
			this.Slime = true;
		}
		if (go.layer == 27)
		{
			this.m_iceCount = this.m_resetValue;
			this.m_icy = true;
		}
		if (go.layer == 28)
		{
			if (this._playerBase.m_isAGhost)
			{
				return;
			}
			GroundHazard hazard = go.GetComponent<GroundHazard>();
			if (hazard)
			{
				this.m_hitbox.TryPlayerEnvironmentDamage(go);
				hazard.Collided(null);
			}
		}
	}

	public PlayerHitbox m_hitbox;

	private Vector3 _basePos;

	private PlayerBase _playerBase;

	[Header("Debug")]
	[SerializeField]
	private int m_slimeCount;

	[SerializeField]
	private int m_iceCount;

	private bool m_icy;

	[SerializeField]
	private float m_icyTimer;

	public int m_resetValue = 3;

	private BonusEffectItemHUD m_icyEffectHUD;
}
