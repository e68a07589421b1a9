/*
 * Runs a door that switches between a walk-through trigger collider and a solid blocker collider,
 * plays Spine open and close animations and tints its sprites and light. Initialise sets the
 * direction and collider offsets, and Open and Close set IsOpen and a permanent blocking state.
 * While that state is not set, Update swaps the colliders every frame depending on whether the
 * player is firing. GetEnterPosition and GetExitPosition give world points on either side of the
 * doorway. GrabComponents caches child components lazily, so Initialise can run before Start.
 */
using UnityEngine;
using Spine.Unity;
using Spine;
using DG.Tweening;

public class Door : Entrance
{
    public Color OpenColour;
    public Color ClosedColour;

    BoxCollider2D myTrigger;
    BoxCollider2D myBlocker;

    SpriteRenderer _ExitSprite;
    SpriteRenderer _ExitLightSprite;
    SpriteRenderer _HoleSprite;
    public SkeletonAnimation _SkeletonAnimation;

    MeshRenderer _MeshRenderer;

    Light _PointLight;

    /// <summary>
    /// Set only by a BlockCollision call with SetPermanant true, so Close sets it and Open clears
    /// it; while it is true, Update leaves the colliders alone.
    /// </summary>
    bool _Blocking;

    void Start()
    {
        GrabComponents();
    }

    void Update()
    {
        // While the player is firing the blocker is on, and otherwise the trigger is on; these
        // calls never change _Blocking.
        if (PlayerControls.Instance && !_Blocking)
        {
            if (PlayerControls.Instance.Firing)
            {
                BlockCollision(true, false);
            }
            else
            {
                BlockCollision(false, false);
            }
        }
    }

    public Vector2 GetEnterPosition()
    {
        Vector2 offset = Vector2.zero;

        int roomXOffset = 48;
        int roomYOffset = 48;

        switch (InDirection)
        {
            case Direction.North: offset.y = roomYOffset; break;
            case Direction.East:  offset.x = roomXOffset; break;
            case Direction.South: offset.y = -roomYOffset; break;
            case Direction.West:  offset.x = -roomXOffset; break;
        }

        // Fixed offset to account for missing floor tiles in doorway poking into the room
        offset.y -= 16;

        // For example, facing East at (100, 200), the offset becomes (48, 0), then (48, -16),
        // giving (148, 184).
        return (Vector2)transform.position + offset;
    }

    /// <summary>
    /// Mirrors GetEnterPosition with the sign flipped and a 16-unit step; facing North at (0, 0), y
    /// becomes -16 and then -32, giving (0, -32).
    /// </summary>
    public Vector2 GetExitPosition()
    {
        Vector2 offset = Vector2.zero;

        int roomXOffset = 16;
        int roomYOffset = 16;

        switch (InDirection)
        {
            case Direction.North: offset.y = -roomYOffset; break;
            case Direction.East:  offset.x = -roomXOffset; break;
            case Direction.South: offset.y = roomYOffset; break;
            case Direction.West:  offset.x = roomXOffset; break;
        }

        // Fixed offset to account for missing floor tiles in doorway poking into the room
        offset.y -= 16;

        return (Vector2)transform.position + offset;
    }

    public void Open(bool Immediate)
    {
        IsOpen = true;

        DoorExitMarkerManagerHUD.Instance.SetMarkerForEntrance(this, 15f);

        BlockCollision(false, true);

        if (_ExitLightSprite) _ExitLightSprite.DOFade(1f, 0.5f);
        if (_PointLight) _PointLight.color = OpenColour;
        // An immediate open hides the skeleton mesh at once, so the check below then finds it
        // disabled and skips the animation and sound.
        if (Immediate) OpenAnimationFinished();
        if (_MeshRenderer.enabled == true)
        {
            // Plays once at a random speed between 0.5 and 1.0, so neighbouring doors do not move
            // in sync.
            TrackEntry Anim = _SkeletonAnimation.state.SetAnimation(0, "open", false);
            Anim.TimeScale = UnityEngine.Random.Range(0.5f, 1.0f);
            // Hides the mesh once the open animation ends, which leaves the doorway visually
            // clear.
            Anim.Complete += delegate {
                OpenAnimationFinished();
            };
            AudioManager.Instance.PlayDoorSlimeDown();
        }
    }

    void OpenAnimationFinished()
    {
        _MeshRenderer.enabled = false;
    }

    public void Close()
    {
        IsOpen = false;

        // The permanent block stops Update from reopening the trigger while the player is not
        // firing.
        BlockCollision(true, true);

        if (_ExitLightSprite) _ExitLightSprite.DOFade(0f, 0.5f);
        if (_PointLight) _PointLight.color = ClosedColour;
        // Only animates when the mesh is hidden, so closing a door that is already shut repeats
        // neither the animation nor the sound.
        if (_MeshRenderer.enabled == false)
        {
            _MeshRenderer.enabled = true;

            TrackEntry Anim = _SkeletonAnimation.state.SetAnimation(0, "Close", false);
            Anim.TimeScale = UnityEngine.Random.Range(0.5f, 1.0f);

            // Queues a looping Idle after Close with no delay, and gives it its own random speed.
            Anim = _SkeletonAnimation.state.AddAnimation(0, "Idle", true, 0f);
            Anim.TimeScale = UnityEngine.Random.Range(0.5f, 1.0f);

            AudioManager.Instance.PlayDoorSlimeUp();
        }
    }

    /// <summary>
    /// Exactly one of the two colliders is enabled after any call: the trigger when Block is false,
    /// the blocker when it is true.
    /// </summary>
    public void BlockCollision(bool Block, bool SetPermanant)
    {
        myTrigger.enabled = !Block;
        myBlocker.enabled = Block;

        if (SetPermanant)
            _Blocking = Block;
    }

    public void Initialise(Direction inDirection, Color palette)
    {
        InDirection = inDirection;

        GrabComponents();

        // The blocker always sits 88 units below the trigger; East and South share the same
        // offsets.
        switch (inDirection)
        {
            case Direction.North:
                myBlocker.offset = new Vector2(0, -55);
                myTrigger.offset = new Vector2(0, 33);
                break;
            case Direction.East:
                myBlocker.offset = new Vector2(0, -53);
                myTrigger.offset = new Vector2(0, 35);
                break;
            case Direction.South:
                myBlocker.offset = new Vector2(0, -53);
                myTrigger.offset = new Vector2(0, 35);
                break;
            case Direction.West:
                myBlocker.offset = new Vector2(0, -58);
                myTrigger.offset = new Vector2(0, 30);
                break;
        }

        if (_HoleSprite)
        {
            GetComponent<SpriteRenderer>().color = palette;
            _HoleSprite.color = palette;
        }

        if (_ExitSprite)
            _ExitSprite.color = palette;
    }

    /// <summary>
    /// Each lookup runs only while its field is unset, so repeated calls are cheap. The object
    /// needs children named "blocker" and "background", and _SkeletonAnimation must be assigned
    /// beforehand.
    /// </summary>
    void GrabComponents()
    {
        if(!myTrigger)
            myTrigger = GetComponent<BoxCollider2D>();

        if(!myBlocker)
            myBlocker = transform.Find("blocker").GetComponent<BoxCollider2D>();

        if (!_ExitSprite)
        {
            Transform t = transform.Find("Exit_Sign");
            if (t) _ExitSprite = t.GetComponent<SpriteRenderer>();
        }

        if (!_ExitLightSprite)
            _ExitLightSprite = transform.Find("blocker").GetComponent<SpriteRenderer>();

        if (!_HoleSprite)
            _HoleSprite = transform.Find("background").GetComponent<SpriteRenderer>();

        if(!_MeshRenderer)
            _MeshRenderer = _SkeletonAnimation.GetComponent<MeshRenderer>();

        // The point light is looked for only under the exit sign, so without the sign the light
        // colour is never changed.
        if(!_PointLight && _ExitSprite)
        {
            Transform t = _ExitSprite.transform.Find("Point light");
            if (t) _PointLight = t.GetComponent<Light>();
        }
    }
}
