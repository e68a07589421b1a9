/*
 * Drives a Spine skeleton for a player character: a body track for movement, hit, death, spawn and
 * capture clips, and a second track that lays firing clips over it, with most play methods
 * skipping work when the requested clip is already current. Aim turns an aim angle into one of
 * four facings with hysteresis, mirrors the skeleton for left, swaps the walk clip and rotates gun
 * and head bones; Walk, Idle and Firing then read that facing. Update pauses the skeleton in most
 * menus, runs an invincibility flash and counts down the big-head effect. Sorting-layer changes,
 * colour tints and DOTween scale and move tweens handle celebration, death, teleport and capture
 * presentation.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

// We should really have two of these. One for the Doherty and one for the ghost. Just to make things easier
public class PlayerAnimationController : MonoBehaviour
{
    /// <summary>
    /// Chooses the sorting layer in ChangeRenderLayer; LC_Dead and LC_Capture map to the same
    /// layer.
    /// </summary>
    public enum LayerChange { LC_Door, LC_Capture, LC_Dead }

    #region Anim strings

    /// <summary>
    /// Animation names looked up in the skeleton data; each must match a clip name in the Spine
    /// asset.
    /// </summary>
    private const string ANIM_HIT = "Build_Hit";
    private const string ANIM_WALK = "Build_Walk";
    private const string ANIM_WALK_NORTH = "Build_Walk_North";
    private const string ANIM_WALK_SOUTH = "Build_Walk_South";
    private const string ANIM_IDLE = "Build_Idle";
    private const string ANIM_IDLE_NORTH = "Build_Idle_North";
    private const string ANIM_IDLE_SOUTH = "Build_Idle_South";
    private const string ANIM_PRE_DEATH = "Build_Pre_Death";
    private const string ANIM_DEATH = "Build_Death";

    private const string ANIM_FIRE_INTO = "Build_Fire_into";
    private const string ANIM_FIRE = "Build_Fire";
    private const string ANIM_FIRE_OUT = "Build_Fire_out";
    private const string ANIM_FIRE_MOVE = "Build_Fire_While_Moving";
    private const string ANIM_FIRE_MOVE_NORTH = "Build_Fire_While_Moving_North";
    private const string ANIM_FIRE_MOVE_SOUTH = "Build_Fire_While_Moving_South";

    private const string ANIM_PROMOTED = "Celebrate";
    private const string ANIM_PROMOTED2 = "Celebrate_2";
    private const string ANIM_SPAWN = "Spawn";
    private const string ANIM_DAZED = "Dazed";

    private const string ANIM_SUCKED = "Sucked";
    private const string ANIM_SUCKED_HARD = "Sucked_Hard";
    private const string ANIM_SUCKED_SOFT = "Sucked_Soft";
    private const string ANIM_SUCKED_INTO = "Sucked_Into";
    private const string ANIM_SUCKED_FINAL = "Sucked_Final";
    private const string ANIM_SUCKED_RELEASE = "Sucked_Release";

    #endregion

    /// <summary>
    /// Spine track indices: clips on track 1 are applied over clips on track 0, so a firing clip
    /// can play while the body walks or idles.
    /// </summary>
    private const int ANIMTRACK_BODY = 0;
    private const int ANIMTRACK_FIRING = 1;

    [Space(10)]
    [Header("Handles")]
    public MeshRenderer      myMeshRenderer;
    public MeshRenderer      myShadowRenderer;
    /// <summary>
    /// gunAngleOverride and headAngleOverride are indexed by direction in Aim, so each needs four
    /// entries; null entries are skipped.
    /// </summary>
    public Transform[]       gunAngleOverride;
    public Transform[]       headAngleOverride;
    /// <summary>
    /// Bones scaled up and back down by SetBigHead.
    /// </summary>
    public Transform[]       bigHeadBones;

    /// <summary>
    /// Gun and head rotations for the side facings; Aim lerps from the Max value at an absolute
    /// angle of 45 to the Min value at 105.
    /// </summary>
    [Space(10)]
    [Header("Angle Values")]
    public float m_sideGunMin;
    public float m_sideGunMax;
    public float m_sideHeadMin;
    public float m_sideHeadMax;
    [Tooltip("How much additional room to give the current angle to avoid ping-ponging")]
    public float _anglePingPongBuffer = 5.0f;

    /// <summary>
    /// Written by Aim and read by Walk, Idle, Firing and PlayerBreath to pick clips, mirroring and
    /// attach points.
    /// </summary>
    [Space(10)]
    [Header("Direction")]
    [Tooltip("What direction are they pointing in? 0 = right, 1 = left, 2 = north, 3 = south")]
    public int direction;

    [Space(10)]
    [Header("Colours")]
    public Color            m_teleportColour;

    /// <summary>
    /// Fetched in Start from this GameObject; every play method uses it, so none may be called
    /// before Start has run.
    /// </summary>
    private SkeletonAnimation m_skeletonAnimation;
    public bool SpawnAnimationFinished { get; private set; }
    public bool CaptureAnimationFinished { get; private set; }

    [Space(10)]
    [Header("Debug")]
    [SerializeField]
    private string currentBodyAnimation;
    [SerializeField]
    private string currentFiringAnimation;

    private void Start()
    {
        // The original sorting layer and order are cached so ChangeRenderLayer(false) can restore
        // them; shadow values are cached only when a shadow renderer is assigned.
        m_skeletonAnimation = GetComponent< SkeletonAnimation >();
        renderLayer         = myMeshRenderer.sortingLayerID;
        renderOrder         = myMeshRenderer.sortingOrder;

        if (myShadowRenderer)
        {
            shadowRenderLayer = myShadowRenderer.sortingLayerID;
            shadowRenderOrder = myShadowRenderer.sortingOrder;
        }
    }

    /// <summary>
    /// Pauses the skeleton with timeScale 0 while any menu is open, except bonus selection and
    /// in-engine cutscenes; flashing only advances while unpaused.
    /// </summary>
    private void Update()
    {
        // Pause anims whilst in a menu
        if (GameGlobals.Instance.InAnyMenu() &&
            GameGlobals.Instance.CurrentState != GameGlobals.GameState.GS_SelectingBonus &&
            GameGlobals.Instance.CurrentState != GameGlobals.GameState.GS_InEngineCutscene)
        {
            m_skeletonAnimation.timeScale = 0.0f;
        }
        else
        {
            m_skeletonAnimation.timeScale = 1.0f;

            // Used for when player is invincible (respawn from death and other pickups)
            if (flashing)
            {
                // Each time the accumulated time reaches FLASH_TIME the mesh toggles and the timer
                // restarts from zero, dropping the remainder: at 60 fps (about 0.017 s a frame) it
                // reaches 0.033 on the second frame, so visibility flips every other frame.
                flashTimer += Time.deltaTime;

                if (flashTimer >= FLASH_TIME)
                {
                    flashTimer = 0;
                    flashOn = !flashOn;
                    myMeshRenderer.enabled = !flashOn;
                }
            }
        }

        // The big-head countdown only runs during play, so menus and other non-play states freeze
        // it.
        if (!GameGlobals.Instance.IsPlaying())
            return;

        if (m_bigHeadTimer > 0)
        {
            m_bigHeadTimer -= Time.deltaTime;
            // Crossing zero shrinks the bones once; the timer then stays at or below zero until
            // SetBigHead(true) refills it.
            if (m_bigHeadTimer <= 0)
            {
                SetBigHead(false);
            }
        }
    }

    #region Flashing

    private bool    flashing;
    private float   flashTimer;
    private bool    flashOn;
    private const float FLASH_TIME = 0.02f;

    #endregion

    #region Layer

    private int     renderLayer;
    private int     renderOrder;
    private int     shadowRenderLayer;
    private int     shadowRenderOrder;

    #endregion

    // Should only be the base person Doherty, not ghosts
    public void ChangeRenderLayer( bool On, LayerChange LayerChange = LayerChange.LC_Door, bool IncludeShadow = false )
    {
        // Set
        if ( On )
        {
            // Each enum value has a case below, so "Default" is kept only for values outside the
            // enum.
            string toLayer = "Default";

			switch ( LayerChange )
			{
				case LayerChange.LC_Door:
				{
					toLayer = "PlayerDoorTransition";
					break;
				}

                case LayerChange.LC_Dead:
				case LayerChange.LC_Capture:
				{
                    toLayer = "FrontOfFullSceneBlanking";
					break;
				}
			}
		
            // Only the layer changes here; the mesh keeps its sorting order.
            myMeshRenderer.sortingLayerName = toLayer;

            if (IncludeShadow && myShadowRenderer)
            {
                myShadowRenderer.sortingLayerName   = toLayer;
                // The shadow takes the mesh's order minus one so it draws just behind the mesh on
                // the shared layer.
                myShadowRenderer.sortingOrder       = myMeshRenderer.sortingOrder - 1;
            }
        }
        else // Restore
        {
            // Restores the values cached in Start; the shadow is only restored when IncludeShadow
            // is passed again, so callers must repeat the flag they used when raising it.
            myMeshRenderer.sortingLayerID  = renderLayer;
			    myMeshRenderer.sortingOrder     = renderOrder;
            if (IncludeShadow && myShadowRenderer)
            {
				    myShadowRenderer.sortingLayerID  = shadowRenderLayer;
				    myShadowRenderer.sortingOrder    = shadowRenderOrder;
            }
        }
    }

    public void StartFlashing()
    {
        flashing    = true;
        // Starting the timer at FLASH_TIME makes the next unpaused Update toggle at once, hiding
        // the mesh straight away.
        flashTimer  = FLASH_TIME;
        flashOn     = false;
    }

    /// <summary>
    /// Re-enables the mesh because flashing may stop during a hidden phase.
    /// </summary>
    public void StopFlashing()
    {
        // reset
        myMeshRenderer.enabled = true;
        flashing               = false;
    }

    public void SetColour( Color Colour )
    {
        // Writes the tint straight into the skeleton's colour channels, replacing any earlier tint
        // at once.
        m_skeletonAnimation.skeleton.R = Colour.r;
        m_skeletonAnimation.skeleton.G = Colour.g;
        m_skeletonAnimation.skeleton.B = Colour.b;
        m_skeletonAnimation.skeleton.A = Colour.a;
    }

    public void FadeColour( Color Colour, float Time = 1.0f, float Delay = 0.0f )
    {
        // The four channels are separate tweens with the same duration and delay; the parameter
        // named Time hides UnityEngine.Time inside this method.
        DOTween.To( () => m_skeletonAnimation.skeleton.R, x => m_skeletonAnimation.skeleton.R = x,
                    Colour.r, Time ).SetDelay( Delay );

        DOTween.To( () => m_skeletonAnimation.skeleton.G, x => m_skeletonAnimation.skeleton.G = x,
                    Colour.g, Time ).SetDelay( Delay );

        DOTween.To( () => m_skeletonAnimation.skeleton.B, x => m_skeletonAnimation.skeleton.B = x,
                    Colour.b, Time ).SetDelay( Delay );

        DOTween.To( () => m_skeletonAnimation.skeleton.A, x => m_skeletonAnimation.skeleton.A = x,
                    Colour.a, Time ).SetDelay( Delay );
    }

    public void Walk( Vector2 MoveOffset )
    {
        // Directions 0 and 1 share the side clip; left is the mirrored version set by FlipX in
        // Aim.
        string animToUse = ANIM_WALK;

        switch (direction)
        {
            case 0:
                animToUse = ANIM_WALK;
                break;

            case 1:
                animToUse = ANIM_WALK;
                break;

            case 2:
                animToUse = ANIM_WALK_NORTH;
                break;

            case 3:
                animToUse = ANIM_WALK_SOUTH;
                break;
        }

        // Only a clip change restarts the body loop; the firing loop is then set again so both
        // tracks begin together.
        if (currentBodyAnimation != animToUse)
        {
            currentBodyAnimation = animToUse;
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, animToUse, true);
            if (currentFiringAnimation != string.Empty)
                m_skeletonAnimation.state.SetAnimation(ANIMTRACK_FIRING, currentFiringAnimation, true);
        }
    }

    /// <summary>
    /// Same pattern as Walk, using the idle clips.
    /// </summary>
    public void Idle()
    {
        string animToUse = ANIM_WALK;

        switch (direction)
        {
            case 0:
                animToUse = ANIM_IDLE;
                break;

            case 1:
                animToUse = ANIM_IDLE;
                break;

            case 2:
                animToUse = ANIM_IDLE_NORTH;
                break;

            case 3:
                animToUse = ANIM_IDLE_SOUTH;
                break;
        }

        if (currentBodyAnimation != animToUse)
        {
            currentBodyAnimation = animToUse;
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, animToUse, true);
            if (currentFiringAnimation != string.Empty)
                m_skeletonAnimation.state.SetAnimation(ANIMTRACK_FIRING, currentFiringAnimation, true);
        }
    }

    public void Celebrate()
    {
        string animToUse = ANIM_PROMOTED;

        // Random.Range with int bounds excludes the maximum, so celebrationIndex is 0 or 1, an
        // even pick between the two clips.
        int celebrationIndex = UnityEngine.Random.Range(0, 2);

        if (celebrationIndex == 1)
        {
            animToUse = ANIM_PROMOTED2;
        }

        // No guard here, so each call restarts the celebration.
        currentBodyAnimation = animToUse;

        // Stops flashing so the character stays visible, starts the world blanking, then moves the
        // mesh but not its shadow to the layer drawn in front of it.
        StopFlashing();

        WorldBlanker.Instance.PromotionStart();

        // Go infront of everything
        ChangeRenderLayer(true, LayerChange.LC_Dead, false);

        m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, animToUse, true);
    }

    public void PreDeathLoop()
    {
        currentBodyAnimation    = ANIM_PRE_DEATH;

        StopFlashing();

        // Raises mesh and shadow to the front layer, then loops the pre-death clip while the whole
        // transform tweens to scale 2 over 2 seconds.
        ChangeRenderLayer(true, LayerChange.LC_Dead, true);

        m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_PRE_DEATH, true);
        transform.DOScale(2, 2);
    }

    public void Die()
    {
        Debug.Log("setting death anim");
        currentBodyAnimation = ANIM_DEATH;

        ChangeRenderLayer(true, LayerChange.LC_Dead, true);

        // Plays once without looping; scale grows to 5 over 2 seconds while local Y tweens to -60
        // over 6 seconds.
        m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_DEATH, false);

        transform.DOScale(5, 2);
        transform.DOLocalMoveY(-60, 6);
    }

    public void TakeHit()
    {
        // The stored name stays ANIM_HIT after the clip ends, so another hit only replays once a
        // different body clip has been requested.
        if (currentBodyAnimation != ANIM_HIT)
        {
            currentBodyAnimation = ANIM_HIT;
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_HIT, false);
        }
    }

    /// <summary>
    /// Angle is in degrees; an absolute value near 0 faces north and near 180 faces south, and
    /// PlayerBase computes it as Atan2(x, y).
    /// </summary>
    public void Aim(float Angle)
    {
        int prevDir = direction;
        float absAngle = Mathf.Abs(Angle);

        // Base split: an absolute angle below 45 is north, above 135 is south and anything between
        // is a side facing; the current facing's band is widened by _anglePingPongBuffer so small
        // wobbles near a boundary don't flip it.
        float up_threshold = 45.0f;
        float down_threshold = 135.0f;

        // "5" because we don't want to bounce back and forth between walking up facing
        // an angle from 30 to 60, but set direction when angle is 80 - 100
        if (prevDir == 2)
            up_threshold += _anglePingPongBuffer;

        // Example with a buffer of 5: at an absolute angle of 47 a north-facing player stays north
        // (47 < 50), while a side-facing one stays side (47 is not below 40); side holds from 40
        // to 140 and south holds down to 130.
        if (prevDir == 0 || prevDir == 1)
        {
            up_threshold -= _anglePingPongBuffer;
            down_threshold += _anglePingPongBuffer;
        }

        if (prevDir == 3)
            down_threshold -= _anglePingPongBuffer;

        if (absAngle < up_threshold)
			direction = 2;
		else if (absAngle > down_threshold)
			direction = 3;
        else if (Angle < 0.0f)
			direction = 1;
		else
			direction = 0;

        // Left is drawn by mirroring the side art.
        if (direction == 1)
            m_skeletonAnimation.skeleton.FlipX = true;
        else
            m_skeletonAnimation.skeleton.FlipX = false;

        // A facing change swaps the body loop through Walk, which picks the walk clip for the new
        // facing even when the player is standing still.
        if (direction != prevDir)
        {
            prevDir = direction;
            Walk(Vector2.zero);
        }

		float gunAngle;

        if (direction < 2)
        {
			// Maps an absolute angle of 45..105 to 0..1 and lerps from Max to Min; 75 gives 0.5,
			// the midpoint, and anything from 105 to the end of the side band stays at Min.
			gunAngle = Mathf.Lerp(m_sideGunMax, m_sideGunMin, (Mathf.Clamp(Mathf.Abs(Angle), 45, 105) - 45) / 60);

            if (gunAngleOverride[direction] != null)
				gunAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, gunAngle);

			// Same mapping for the head using the head limits, reusing the gunAngle variable.
			gunAngle = Mathf.Lerp(m_sideHeadMax, m_sideHeadMin, (Mathf.Clamp(Mathf.Abs(Angle), 45, 105) - 45) / 60);

			if (headAngleOverride[direction] != null)
				headAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, gunAngle);
        }
		else if (direction == 2)
		{
            // NOTE: we can't have the rotation too extreme, because we allow them to point north
            // up to 45 degrees either way - so the gun angle could be at Angle = 45 and our gun
            // would look like it's pointing into the wall
			if (Angle < 0) // pointing right
			{
				// An absolute angle of 0..45 maps to 0..35 degrees, for example 22.5 gives 17.5;
				// the clamp holds 35 when the buffer lets north reach 50. The sign follows the
				// sign of Angle.
				gunAngle = Mathf.Lerp(0, 35, Mathf.Clamp(Mathf.Abs(Angle), 0, 45) / 45);
			}
			else // pointing left
			{
				gunAngle = -Mathf.Lerp(0, 35, Mathf.Clamp(Mathf.Abs(Angle), 0, 45) / 45);
			}

			if (gunAngleOverride[direction] != null)
				gunAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, gunAngle);

			// The head uses a fixed -15 degree tilt for both north and south.
			if (headAngleOverride[direction] != null)
				headAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, -15);
		}
		else if (direction == 3)
		{
            // NOTE: to avoid the gun going through the wall as above, I split the range so that
            // it looked better when swapping direction states 
			if (Angle < 0) // pointing right
			{
				// An absolute angle of 135..180 maps to 165..180, for example 157.5 gives 172.5;
				// the clamp holds 165 when the buffer lets south start at 130.
				gunAngle = Mathf.Lerp(165, 180, (Mathf.Clamp(Mathf.Abs(Angle), 135, 180) - 135) / 45);
			}
			else // pointing left
			{
				gunAngle = -Mathf.Lerp(165, 180, (Mathf.Clamp(Mathf.Abs(Angle), 135, 180) - 135) / 45);
			}

			if (gunAngleOverride[direction] != null)
				gunAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, gunAngle);

			if (headAngleOverride[direction] != null)
				headAngleOverride[direction].localRotation = Quaternion.Euler(0, 0, -15);
		}
    }

    public void Firing(bool IsFiring)
    {
        // Empty means not firing; a direction outside 0..3 also leaves it empty.
        string animToUse = string.Empty;
        if (IsFiring)
        {
            switch (direction)
            {
                case 0:
                    animToUse = ANIM_FIRE_MOVE;
                    break;

                case 1:
                    animToUse = ANIM_FIRE_MOVE;
                    break;

                case 2:
                    animToUse = ANIM_FIRE_MOVE_NORTH;
                    break;

                case 3:
                    animToUse = ANIM_FIRE_MOVE_SOUTH;
                    break;
            }
        }

        // The firing track is only touched on a change, so holding fire does not restart the loop,
        // while turning during fire swaps to that facing's firing clip.
        if (currentFiringAnimation != animToUse)
        {
            if (animToUse == string.Empty)
                ClearFiring();
            else
                m_skeletonAnimation.state.SetAnimation(ANIMTRACK_FIRING, animToUse, true);
            currentFiringAnimation = animToUse;
        }
    }

    public void ClearFiring()
    {
        // Clears only track 1; the body track keeps playing.
        m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
    }

    private float m_bigHeadTimer;
    public void SetBigHead(bool On)
    {
        float scale = 1.0f;
        if (On)
        {
            scale = 2;

            // Big head lasts 600 seconds times the bonus multiplier, for example 900 s with a
            // multiplier of 1.5; turning it off leaves the timer as it is.
            m_bigHeadTimer = 600.0f * BonusState.Instance.m_Data.LongerTimersMultiplier;
        }

        foreach (Transform t in bigHeadBones)
        {
            // X and Y each get their own random delay of up to 0.5 s, so the bones wobble out of
            // step with elastic easing over 0.5 s.
            t.DOScaleX(scale, 0.5f).SetEase(Ease.OutElastic).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f));
            t.DOScaleY(scale, 0.5f).SetEase(Ease.OutElastic).SetDelay(UnityEngine.Random.Range(0.0f, 0.5f));
        }

    }

    /// <summary>
    /// Teleporting out squashes X to 0.1 and stretches Y to 3 over 0.5 s; teleporting in tweens
    /// both back to 1.
    /// </summary>
    public void Teleport(bool In)
    {
        // Scale out horizonally and up vertically 
        transform.DOScaleX(In ? 1.0f : 0.1f, 0.5f).SetEase(Ease.OutQuint);
        transform.DOScaleY(In ? 1.0f : 3.0f, 0.5f).SetEase(Ease.OutQuint);
    }

    public void Spawn()
    {
        if (currentBodyAnimation != ANIM_SPAWN)
        {
            currentBodyAnimation = ANIM_SPAWN;
            // Cleared before playing so callers can poll SpawnAnimationFinished until the Complete
            // callback sets it.
            SpawnAnimationFinished = false;
            TrackEntry entry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_SPAWN, false);
            entry.Complete += (TrackEntry) => { SetSpawnAnimationFinished(); };
            // Idle is queued to follow the spawn clip; the stored name stays ANIM_SPAWN, so the
            // next Idle call sets the idle loop again.
            m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY, ANIM_IDLE, true, 0);

            // Removes any firing overlay so the spawn plays alone.
            m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
        }
    }

    public void Dazed()
    {
        if (currentBodyAnimation != ANIM_DAZED)
        {
            currentBodyAnimation = ANIM_DAZED;
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_DAZED, true);

            m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
        }
    }

    public void Sucked()
    {
        if (currentBodyAnimation != ANIM_SUCKED_SOFT)
        {
            currentBodyAnimation = ANIM_SUCKED_SOFT;
            
            // The intro plays once and the soft loop is queued after it; the guard checks the soft
            // name, so repeated calls during the intro don't restart it.
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_SUCKED_INTO, false);
            m_skeletonAnimation.state.AddAnimation(ANIMTRACK_BODY, ANIM_SUCKED_SOFT, true, 0.0f);

            m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
        }
    }

    public void SuckedHeavy()
    {
        if (currentBodyAnimation != ANIM_SUCKED_HARD)
        {
            currentBodyAnimation = ANIM_SUCKED_HARD;
            // Calling Sucked after this replays the intro, because the stored names differ.
            m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_SUCKED_HARD, true);

            m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
        }
    }

    public void SuckedFinal()
    {
        if (currentBodyAnimation != ANIM_SUCKED_FINAL)
        {
            currentBodyAnimation = ANIM_SUCKED_FINAL;
            TrackEntry entry = m_skeletonAnimation.state.SetAnimation(ANIMTRACK_BODY, ANIM_SUCKED_FINAL, false);
            // Complete marks the capture finished for callers polling CaptureAnimationFinished;
            // this method does not clear the flag first.
            entry.Complete += (TrackEntry) => { SetCaptureAnimationFinished(); };

            m_skeletonAnimation.state.ClearTrack(ANIMTRACK_FIRING);
        }
    }

    /// <summary>
    /// Targets of the Complete callbacks registered in Spawn and SuckedFinal.
    /// </summary>
    private void SetSpawnAnimationFinished()
    {
        SpawnAnimationFinished = true;
    }

    private void SetCaptureAnimationFinished()
    {
        CaptureAnimationFinished = true;
    }
}
