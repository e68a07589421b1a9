/*
 * Drives a potted plant's Spine animation from its "suckable" child. Each frame it picks a looping
 * suck pose from the side of the plant the player's suck position is on, or the still pose when
 * nothing sucks it, until SetOnFire switches it to the burnt animations for good.
 */
using UnityEngine;
using Spine.Unity;

public class PottedPlant : MonoBehaviour
{
    /// <summary>
    /// References
    /// </summary>
    private SkeletonAnimation _skeletonAnimation;
    private Suckable _suckable;

    private bool _burnt;

    private const string ANIM_LEFT = "Suck_Left";
    private const string ANIM_RIGHT = "Suck_Right";
    private const string ANIM_NONE = "Still";

    private const string ANIM_BURN = "Burnt";
    private const string ANIM_BURN_IDLE = "Burnt_Idle";
    private string currentAnim;
    private string intendedAnim;

    // Start is called before the first frame update
    void Start()
    {
        _skeletonAnimation = transform.Find("spine").GetComponent<SkeletonAnimation>();
        _suckable = transform.Find("suckable").GetComponent<Suckable>();

        currentAnim = ANIM_NONE;
        _skeletonAnimation.state.SetAnimation(0, currentAnim, true);
    }

    // Update is called once per frame
    void Update()
    {
        // Once burnt, no suck pose is chosen, so the burn animations are never replaced.
        if (!_burnt)
        {
            if (_suckable.BeingSucked)
            {
                // A suck position exactly level with the plant counts as the right side.
                if (PlayerControls.Instance.SuckPosition.x < transform.position.x)
                {
                    intendedAnim = ANIM_LEFT;
                }
                else
                {
                    intendedAnim = ANIM_RIGHT;
                }
            }
            else
            {
                intendedAnim = ANIM_NONE;
            }

            // Switching only on a change keeps the looping animation from restarting every frame.
            if (currentAnim != intendedAnim)
            {
                SetAnim(intendedAnim);
            }
        }
    }

    public void SetOnFire()
    {
        if (!_burnt)
        {
            // Burnt plays once on track 0 and the looping Burnt_Idle is queued to follow it; the
            // guard above keeps later calls from restarting it.
            _skeletonAnimation.state.SetAnimation(0, ANIM_BURN, false);
            _skeletonAnimation.state.AddAnimation(0, ANIM_BURN_IDLE, true, 0.0f);
        }
        _burnt = true;
    }

    private void SetAnim(string Anim)
    {
        currentAnim = Anim;
        _skeletonAnimation.state.SetAnimation(0, currentAnim, true);
    }
}
