/*
 * Drives the Spine skeleton that draws one enemy: it picks body clips on a single track, tints and
 * fades the skeleton with DOTween tweens, and briefly flashes the mesh material when the enemy is
 * hit. DoSetup lazily caches the SkeletonAnimation and MeshRenderer and records the original
 * sorting layer and order. Start, Spawn and PlayAnim call DoSetup, while the other clip methods
 * rely on it having already run. The currentAnimation field is a shared guard that makes repeated
 * requests for the same clip do nothing. Several clips report their end to the owning Enemy
 * through SetAnimFinished, so SetMyEnemy must be called before any of them play.
 */
using UnityEngine;
using Spine.Unity;
using DarkTonic.MasterAudio;
using DG.Tweening;
using Spine;
using UnityEngine.Events;

public class EnemyAnimationController : MonoBehaviour
{
	public enum LayerChange 
	{
		LC_Capture
	}

// Animation playback speed is affected by EnemyManager.Instance.m_slowedFactor

			const string ANIM_ATTACK 			= "Attack_Move";
			const string ANIM_CHARGE_CHARGEUP 	= "Charge_Pre";
			const string ANIM_CHARGE_CHARGE 	= "Charge";
			const string ANIM_CHARGE_CHARGEEND 	= "Charge_End";

			const string ANIM_IDLE_MOVE 		= "Idle_Move";
			const string ANIM_IDLE 				= "Idle_Still";
			const string ANIM_IDLE_RECOVER 		= "Recover";

			const string ANIM_MOVE_PANIC 		= "Move_Panic";

			const string ANIM_SPAWN				= "Spawn";

			const string ANIM_DAZED				= "Dazed";
			const string ANIM_GET_ANGRY			= "Move_Panic";

			const string ANIM_SUCKED			= "Sucked";
			const string ANIM_SUCKED_HARD		= "Sucked_Hard";
			const string ANIM_SUCKED_SOFT		= "Sucked_Soft";
			const string ANIM_SUCKED_INTO		= "Sucked_Into";
			const string ANIM_SUCKED_FINAL		= "Sucked_Final";
			const string ANIM_SUCKED_RELEASE	= "Sucked_Release";

			const string ANIM_HIDE				= "Hide";
			const string ANIM_REVEAL			= "Reveal";

		/// <summary>
		/// Every clip is set on this one track, so each SetAnimation call replaces whatever body
		/// clip is running.
		/// </summary>
		const int ANIMTRACK_BODY = 0;


	//-------------------------------------------------

		SkeletonAnimation m_skeletonAnimation;
		MeshRenderer m_meshRenderer;
		Enemy m_enemy;
		MaterialPropertyBlock m_materialProperties;
		
		/// <summary>
		/// Holds the clip name last requested, not necessarily the one playing. Queued clips never
		/// update it: after Spawn, Idle_Still plays while this still reads "Spawn".
		/// </summary>
		string currentAnimation;
		
		/// <summary>
		/// Sorting layer ID and order captured once in DoSetup; ChangeRenderLayer(false) restores
		/// them.
		/// </summary>
		int _renderLayer = 0;
		int _renderOrder = 0;

		/// <summary>
		/// These stay null until DazeFadeOut or DazeFadeIn runs; KillDazeFade stops whichever
		/// tweens they last held.
		/// </summary>
		Tween tween1 = null;
		Tween tween2 = null;
		Tween tween3 = null;

		/// <summary>
		/// Update counts this down by Time.deltaTime. At 60 fps it drops below zero on the fifth
		/// frame (0.075 - 5 × 0.0167 ≈ -0.008), and the colour is restored then.
		/// </summary>
		const float HIT_IMPACT_TIME = 0.075f;
		float m_hitImpactTimer = 0f;

		/// <summary>
		/// _ColorMix value read from the material before the flash, written back when the timer
		/// expires.
		/// </summary>
		Color m_oldColour;
		/// <summary>
		/// Applied only while the enemy is idle and can take damage; see Update.
		/// </summary>
		float m_intendedPlaybackSpeed = 1f;

	public bool FacingLeft
	{
		get;
		private set;
	}

	public SkeletonDataAsset SkeletonData
	{
		get
		{
			return m_skeletonAnimation.skeletonDataAsset;
		}
	}
	public float AnimationTime
	{
		get
		{
			// Reads track 0, so a clip must be playing there.
			return m_skeletonAnimation.state.GetCurrent(ANIMTRACK_BODY).AnimationTime;
		}
	}

	public bool _shouldOverrideColour;
	public Color _OverrideColour = Color.white;


//---------------------------------------------

	void Start()
	{
		DoSetup();
	}

	void Update()
	{
		// Menus freeze the skeleton with timeScale 0, except during engine cutscenes.
		if ( GameGlobals.Instance.InAnyMenu() && !GameGlobals.Instance.IsEngineCutscene() )
		{
			m_skeletonAnimation.timeScale = 0f; // Pause Animation
		}
		else
		{
			// The slowed speed applies only in this state; every other state plays at 1 whatever
			// SetSlowed was given.
			if (m_enemy.State == Enemy.EnemyState.ES_idle && m_enemy.CanTakeDamage())
			{
				m_skeletonAnimation.timeScale = m_intendedPlaybackSpeed;
			}
			else
			{
				m_skeletonAnimation.timeScale = 1f; // Play Normal Speed
			}
		}

		if ( m_hitImpactTimer > 0f )
		{
			m_hitImpactTimer -= Time.deltaTime;
			if ( m_hitImpactTimer <= 0f )
			{
				// Fetching the current block first keeps its other properties, such as Flee's
				// radius, while only _ColorMix is rewritten.
				m_meshRenderer.GetPropertyBlock(m_materialProperties);
				m_materialProperties.SetColor("_ColorMix", m_oldColour);
				m_meshRenderer.SetPropertyBlock(m_materialProperties);
			}
		}
	}

	public void SetMyEnemy (Enemy enemy)
	{
		m_enemy = enemy;
	}

	public void ChangeRenderLayer(bool On, EnemyAnimationController.LayerChange LayerChange=LayerChange.LC_Capture)
	{
		if (On)
		{
			string NewLayer = "Default";
			// LC_Capture is the enum's only value, so On always selects FrontOfFullSceneBlanking.
			// Sorting order is left as it is and is restored only when switching off.
			switch (LayerChange)
			{
			case LayerChange.LC_Capture:
				{
					NewLayer = "FrontOfFullSceneBlanking";
				}
				break;
			}

			m_meshRenderer.sortingLayerName = NewLayer;
		}
		else
		{	
			m_meshRenderer.sortingLayerID = _renderLayer;
			m_meshRenderer.sortingOrder = _renderOrder;
		}
	}

	public void Facing(bool Left)
	{
		// Flips only on a change; FacingLeft starts false after DoSetup.
		if (FacingLeft != Left)
		{
			m_skeletonAnimation.skeleton.FlipX = Left;
			FacingLeft = Left;
		}
	}



	public void Visible(bool Visible)
	{		
		// Can be called before DoSetup, so it fetches the renderer itself if needed.
		if ( !m_meshRenderer )
		{
			m_meshRenderer = GetComponent<MeshRenderer>();
		}
		m_meshRenderer.enabled = Visible;
	}

	public void SetSkin(string Skin)
	{
		m_skeletonAnimation.skeleton.SetSkin(Skin);
	}

	/// <summary>
	/// The factor is read at call time; later changes to m_slowedFactor take effect only on another
	/// call.
	/// </summary>
	public void SetSlowed(bool On)
	{
		m_intendedPlaybackSpeed = 1f;

		if (On)
		{
			m_intendedPlaybackSpeed = EnemyManager.Instance.m_slowedFactor;
		}
	}

	public void SetColour(Color Colour)
	{
		m_skeletonAnimation.skeleton.R = Colour.r;
		m_skeletonAnimation.skeleton.G = Colour.g;
		m_skeletonAnimation.skeleton.B = Colour.b;
		m_skeletonAnimation.skeleton.A = Colour.a;
	}
	
	/// <summary>
	/// Four separate tweens with no id, so Fade's Kill does not stop them and they can overlap
	/// other tweens on the same channels.
	/// </summary>
	public void FadeColour(Color Colour, float Time = 1.0f, float Delay = 0f)
	{
		DOTween.To(() => m_skeletonAnimation.skeleton.R, x => m_skeletonAnimation.skeleton.R = x, Colour.r, Time).SetDelay(Delay);
		DOTween.To(() => m_skeletonAnimation.skeleton.G, x => m_skeletonAnimation.skeleton.G = x, Colour.g, Time).SetDelay(Delay);
		DOTween.To(() => m_skeletonAnimation.skeleton.B, x => m_skeletonAnimation.skeleton.B = x, Colour.b, Time).SetDelay(Delay);
		DOTween.To(() => m_skeletonAnimation.skeleton.A, x => m_skeletonAnimation.skeleton.A = x, Colour.a, Time).SetDelay(Delay);
	}

	public void FlashBlack()
	{
		// Zero-length tweens snap to black; after 0.05 s the second set snaps to white, not back
		// to the previous tint.
		FadeColour(Color.black, 0f, 0f);
		FadeColour(Color.white, 0f, 0.05f);
	}

	public void HitImpact()
	{
		m_hitImpactTimer = HIT_IMPACT_TIME;
		// HitImpact reads the material's _ColorMix, not the block's, so a second hit during a
		// flash still saves the pre-flash colour rather than white.
		if ( m_meshRenderer.material.HasProperty("_ColorMix") )
		{
			m_oldColour = m_meshRenderer.material.GetColor("_ColorMix");
			m_meshRenderer.GetPropertyBlock(m_materialProperties);
			m_materialProperties.SetColor("_ColorMix", Color.white);
			m_meshRenderer.SetPropertyBlock(m_materialProperties);
		}
		else
		{
			Debug.LogWarning(" Ghost material isn't right? " + transform.parent.gameObject.name + " SkeletonDataAsset: " + m_skeletonAnimation.SkeletonDataAsset.name );
		}
	}

	/// <summary>
	/// Each branch builds a fresh block and replaces the renderer's whole block, dropping _ColorMix
	/// and, when fleeing, the override colour. Not fleeing puts the override back, sets radius 0
	/// and fades alpha to 1 over 0.1 s.
	/// </summary>
	public void Flee(bool True)
	{
		if (True) // The idea here is that the shader on the ghost will animate, in this case scaling the object
		{
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetFloat("radius", 15f);
			m_meshRenderer.SetPropertyBlock(block);

			Fade(0.25f, 0.5f);
		}
		else
		{
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetFloat("radius", 0f);
			if ( _shouldOverrideColour )
			{
				block.SetColor("_Color", (_OverrideColour) );
			}
			m_meshRenderer.SetPropertyBlock(block);
			
			Fade(1.0f, 0.1f);
		}
	}

	public void Fade(float Alpha, float Time = 0.5f)
	{
		// Kills earlier Fade tweens without completing them, so consecutive fades do not fight
		// over alpha. Only tweens started here carry this id.
		DOTween.Kill(m_skeletonAnimation, false);
		DOTween.To(() => m_skeletonAnimation.skeleton.A, x => m_skeletonAnimation.skeleton.A = x, Alpha, Time).SetId(m_skeletonAnimation);
	}

	/// <summary>
	/// Shows the renderer, plays Spawn once, reports its end to the enemy and queues the Idle_Still
	/// loop right after.
	/// </summary>
	public void Spawn()
	{
		if (currentAnimation!=ANIM_SPAWN)
		{
			DoSetup();
			currentAnimation = ANIM_SPAWN;

			Visible(true);
			var trackEntry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_SPAWN,false);
			trackEntry.Complete += delegate {				
				m_enemy.SetAnimFinished();
			};

			m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,ANIM_IDLE,true,0f);
		}
	}


	/// <summary>
	/// Accepts any clip name. With SetFinished the enemy is notified on completion; for a looping
	/// clip, Spine raises Complete at the end of every loop.
	/// </summary>
	public void PlayAnim(string Anim, bool Loop = false, bool SetFinished=false)
	{
		if (currentAnimation!=Anim)
		{
			DoSetup();
			currentAnimation = Anim;

			var trackEntry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,Anim,Loop);
			if (SetFinished) {
				trackEntry.Complete += delegate {				
					m_enemy.SetAnimFinished();
				};
			}
		}
	}

	/// <summary>
	/// No guard and no update of currentAnimation. A delay of 0 starts the clip when the current
	/// one ends.
	/// </summary>
	public void AddAnim(string Anim, bool Loop, bool SetFinished = false)
	{
		var trackEntry = m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,Anim,Loop,0f);

		if (SetFinished) {
			trackEntry.Complete += delegate {				
				m_enemy.SetAnimFinished();
			};
		}
	}

	/// <summary>
	/// Loops Dazed without calling DoSetup.
	/// </summary>
	public void Dazed()
	{
		if (currentAnimation!=ANIM_DAZED)
		{
			currentAnimation = ANIM_DAZED;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_DAZED,true);
		}
	}

	public void DazeFadeOut()
	{
		// The red tween's OnComplete starts DazeFadeIn, which in turn starts this again, so the
		// tint cycles black to white every 0.5 s until KillDazeFade.
		tween1 = DOTween.To(() => m_skeletonAnimation.skeleton.R, x => m_skeletonAnimation.skeleton.R = x, 0f, 0.25f).OnComplete(DazeFadeIn);
		tween2 = DOTween.To(() => m_skeletonAnimation.skeleton.G, x => m_skeletonAnimation.skeleton.G = x, 0f, 0.25f);
		tween3 = DOTween.To(() => m_skeletonAnimation.skeleton.B, x => m_skeletonAnimation.skeleton.B = x, 0f, 0.25f);
	}

	public void DazeFadeIn()
	{
		tween1 = DOTween.To(() => m_skeletonAnimation.skeleton.R, x => m_skeletonAnimation.skeleton.R = x, 1f, 0.25f).OnComplete(DazeFadeOut);
		tween2 = DOTween.To(() => m_skeletonAnimation.skeleton.G, x => m_skeletonAnimation.skeleton.G = x, 1f, 0.25f);
		tween3 = DOTween.To(() => m_skeletonAnimation.skeleton.B, x => m_skeletonAnimation.skeleton.B = x, 1f, 0.25f);
	}

	public void KillDazeFade()
	{
		tween1.Kill();
		tween2.Kill();
		tween3.Kill();

		// White also sets alpha to 1, cancelling any earlier fade.
		SetColour(Color.white);
	}

	/// <summary>
	/// Uses the same guard value as SuckedRelease, so after a release this call does nothing.
	/// </summary>
	public void GetAngry()
	{
		if (currentAnimation!=ANIM_MOVE_PANIC)
		{
			currentAnimation = ANIM_MOVE_PANIC;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_MOVE_PANIC,true);
		}
	}

	public void IdleStill()
	{
		if (currentAnimation!=ANIM_IDLE)
		{
			currentAnimation = ANIM_IDLE;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_IDLE,true);
		}
	}

	public void IdleMove()
	{
		if (currentAnimation!=ANIM_IDLE_MOVE)
		{
			currentAnimation = ANIM_IDLE_MOVE;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_IDLE_MOVE,true);
		}
	}

	public void IdleRecover()
	{
		if (currentAnimation!=ANIM_IDLE_RECOVER)
		{
			currentAnimation = ANIM_IDLE_RECOVER;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_IDLE_RECOVER,true);
		}
	}

	public void Hide(bool Hide)
	{
		// Hide plays once and holds its last frame. Reveal notifies the enemy on completion and
		// then queues Idle_Still.
		if (Hide)
		{
			if (currentAnimation!=ANIM_HIDE)
			{
				currentAnimation = ANIM_HIDE;
				m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_HIDE,false);
			}
		}
		else
		{
			if (currentAnimation!=ANIM_REVEAL)
			{
				currentAnimation = ANIM_REVEAL;
				var trackEntry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_REVEAL,false);
				trackEntry.Complete += delegate {				
					m_enemy.SetAnimFinished();
				};

				m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,ANIM_IDLE,true,0f);
			}
		}
	}
	
	public void Sucked()
	{
		if (currentAnimation!=ANIM_SUCKED_SOFT)
		{
			// The guard is the soft loop's name even though Sucked_Into plays first, so repeat
			// calls during the intro do not restart it.
			currentAnimation = ANIM_SUCKED_SOFT;

			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_SUCKED_INTO,false);
			m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,ANIM_SUCKED_SOFT,true,0f);

		}
	}

	/// <summary>
	/// Loops Sucked_Hard with no completion callback.
	/// </summary>
	public void SuckedHeavy()
	{
		if (currentAnimation!=ANIM_SUCKED_HARD)
		{
			currentAnimation = ANIM_SUCKED_HARD;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_SUCKED_HARD,true);
		}
	}

	/// <summary>
	/// Plays Sucked_Final once and holds; the enemy is not notified.
	/// </summary>
	public void SuckedFinal()
	{
		if (currentAnimation!=ANIM_SUCKED_FINAL)
		{
			currentAnimation = ANIM_SUCKED_FINAL;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_SUCKED_FINAL,false);
		}
	}

	public void SuckedRelease()
	{
		if (currentAnimation!=ANIM_MOVE_PANIC)
		{
			// Storing Move_Panic while the release clip plays stops a following GetAngry from
			// cutting the release short.
			currentAnimation = ANIM_MOVE_PANIC;
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_SUCKED_RELEASE,false);
			m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,ANIM_MOVE_PANIC,true,0f);
		}
	}

	/// <summary>
	/// Loops by default, so SetAnimFinished fires at the end of every attack cycle.
	/// </summary>
	public void AttackMove(bool Loop = true)
	{
		if (currentAnimation!=ANIM_ATTACK)
		{
			currentAnimation = ANIM_ATTACK;
			var trackEntry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_ATTACK,Loop);
			trackEntry.Complete += delegate {				
				m_enemy.SetAnimFinished();
			};
		}
	}

	/// <summary>
	/// Charge sequence: the wind-up notifies the enemy when done, ChargeCharge loops, and ChargeEnd
	/// returns to Idle_Move.
	/// </summary>
	public void ChargeChargeUp()
	{
		if (currentAnimation!=ANIM_CHARGE_CHARGEUP)
		{
			currentAnimation = ANIM_CHARGE_CHARGEUP;

			var trackEntry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_CHARGE_CHARGEUP,false);
			trackEntry.Complete += delegate {				
				m_enemy.SetAnimFinished();
			};
		}
	}

	public void ChargeCharge()
	{
		if (currentAnimation!=ANIM_CHARGE_CHARGE)
		{
			currentAnimation = ANIM_CHARGE_CHARGE;

			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_CHARGE_CHARGE,true);
		}
	}

	public void ChargeEnd()
	{
		if (currentAnimation!=ANIM_CHARGE_CHARGEEND)
		{
			currentAnimation = ANIM_CHARGE_CHARGEEND;
			
			m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY,ANIM_CHARGE_CHARGEEND,false);
			m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY,ANIM_IDLE_MOVE,true,0f);
		}
	}
	
	// ---------- INTERNAL FUNCTIONS -------------
	void DoSetup()
	{
		// The early return makes setup run once, so the saved sorting values and FacingLeft=false
		// are captured only the first time.
		if ( m_skeletonAnimation != null)
		{
			return;
		}

		// setup spine references
		m_skeletonAnimation = GetComponent<SkeletonAnimation>();
		m_meshRenderer = GetComponent<MeshRenderer>();

		// The override tint goes through a fresh property block on the renderer.
		if ( m_meshRenderer && _shouldOverrideColour )
		{
			// override mat properties
			MaterialPropertyBlock block = new MaterialPropertyBlock();
			block.SetColor("_Color", (_OverrideColour) );
			m_meshRenderer.SetPropertyBlock(block);
		}

		// HitImpact and Update reuse this block, so DoSetup must run before any hit flash.
		m_materialProperties = new MaterialPropertyBlock();
		FacingLeft = false;

		_renderLayer = m_meshRenderer.sortingLayerID;
		_renderOrder = m_meshRenderer.sortingOrder;

		m_intendedPlaybackSpeed = 1f;
	}
}
