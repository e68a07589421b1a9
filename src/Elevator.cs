/*
 * Runs an elevator entrance: it switches between trigger and blocker colliders and drives the
 * "Doors" and "OuterParts" Animators, plus an optional BossFightVortex, through paired open and
 * close states. Only OpenSimple sets IsOpen and places the HUD marker, and OpenArrive opens
 * without either. IsAnimPlaying lets callers wait for the door animation to reach a resting state.
 * Initialise sets the direction, positions the colliders and tints every named child sprite with
 * the palette.
 */
using UnityEngine;

public class Elevator : Entrance
{
    [Tooltip("Should we clear extra room for this badboy?")]
    public bool m_isBigElevator = false;

    BoxCollider2D myTrigger;
    BoxCollider2D myBlocker;

    SpriteRenderer _HoleSprite;

    Animator _doorAnim;
    Animator _outerAnim;
    
    BossFightVortex m_vortex;

    void Awake()
    {

    }

    void Start()
    {
        // IsElevator is set in Start, so it reads false until the first frame has run.
        IsElevator = true;
        GrabComponents();
    }

    void Update()
    {
    }

    /// <summary>
    /// Same calculation as Door.GetEnterPosition: 48 units along the facing direction, then 16
    /// down.
    /// </summary>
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

        return (Vector2)transform.position + offset;
    }

    /// <summary>
    /// Steps 200 units back against the facing direction; facing West at (0, 0), this gives (200,
    /// 0) and then (200, -16).
    /// </summary>
    public Vector2 GetExitPosition()
    {
        Vector2 offset = Vector2.zero;

        int roomXOffset = 200;
        int roomYOffset = 200;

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

    public void OpenSimple()
    {
        SetSolid(false);

        // Layer -1 plays the first state with this name on any layer, and time 0 restarts it from
        // the beginning even when it is already playing.
        if (_outerAnim)
            _outerAnim.Play("OpenSimple", -1, 0.0f);
        if (_doorAnim)
            _doorAnim.Play("OpenSimple", -1, 0.0f);
        if (m_vortex)
            m_vortex.Open();

        // IsOpen is set after the colliders and animations, and the marker is placed with 0.5f
        // rather than the 15f that Door uses.
        IsOpen = true;
        DoorExitMarkerManagerHUD.Instance.SetMarkerForEntrance(this, 0.5f);
    }

    /// <summary>
    /// Opens the colliders and animations like OpenSimple but leaves IsOpen and the HUD marker
    /// unchanged.
    /// </summary>
    public void OpenArrive()
    {
        SetSolid(false);

        if (_outerAnim)
            _outerAnim.Play("OpenArrive", -1, 0.0f);
        if (_doorAnim)
            _doorAnim.Play("OpenArrive", -1, 0.0f);
        if(m_vortex)
            m_vortex.Open();
    }

    /// <summary>
    /// CloseSimple and CloseLeave differ only in the state name they play; neither one resets
    /// IsOpen.
    /// </summary>
    public void CloseSimple()
    {
        SetSolid(true);

        if (_outerAnim)
            _outerAnim.Play("CloseSimple", -1, 0f);
        if (_doorAnim)
            _doorAnim.Play("CloseSimple", -1, 0f);
        if (m_vortex)
            m_vortex.Close();
    }

    public void CloseLeave()
    {
        SetSolid(true);

        if (_outerAnim)
            _outerAnim.Play("CloseLeave", -1, 0f);
        if (_doorAnim)
            _doorAnim.Play("CloseLeave", -1, 0f);
        if (m_vortex)
            m_vortex.Close();
    }

    /// <summary>
    /// With a door animator, any state other than OpenStop or CloseStop counts as playing,
    /// including transitions into those states.
    /// </summary>
    public bool IsAnimPlaying()
    {
        if (_doorAnim)
        {
            AnimatorStateInfo AnimState = _doorAnim.GetCurrentAnimatorStateInfo(0);

            if (AnimState.IsName("OpenStop") || AnimState.IsName("CloseStop") )
            {
                return false;
            }
            return true;
        }
        // The vortex is asked only when there is no door animator.
        if (m_vortex)
            return m_vortex.IsAnimPlaying();

        return false;
    }

    /// <summary>
    /// In every direction the blocker sits 16 units below the trigger; East and South share the
    /// same offsets. Colliders that were not found are skipped.
    /// </summary>
    public void Initialise(Direction inDirection, Color palette)
    {
        InDirection = inDirection;

        GrabComponents();

        switch (inDirection)
        {
            case Direction.North:
                if (myBlocker) myBlocker.offset = new Vector2(0, 17);
                if (myTrigger) myTrigger.offset = new Vector2(0, 33);
                break;
            case Direction.East:
                if (myBlocker) myBlocker.offset = new Vector2(0, 19);
                if (myTrigger) myTrigger.offset = new Vector2(0, 35);
                break;
            case Direction.South:
                if (myBlocker) myBlocker.offset = new Vector2(0, 19);
                if (myTrigger) myTrigger.offset = new Vector2(0, 35);
                break;
            case Direction.West:
                if (myBlocker) myBlocker.offset = new Vector2(0, 14);
                if (myTrigger) myTrigger.offset = new Vector2(0, 30);
                break;
        }

        SetTint(palette);
    }

    public void SetVortex(BossFightVortex vortex)
    {
        m_vortex = vortex;
    }

    /// <summary>
    /// True makes the elevator solid by enabling the blocker and disabling the trigger; false does
    /// the reverse. Missing colliders are ignored.
    /// </summary>
    private void SetSolid(bool block)
    {
        if (myTrigger) myTrigger.enabled = !block;
        if (myBlocker) myBlocker.enabled = block;
    }

    /// <summary>
    /// Each lookup is null-guarded so Start and Initialise can both call it. Children named
    /// "blocker", "background", "Doors" and "OuterParts" are expected.
    /// </summary>
    void GrabComponents()
    {
        if (!myTrigger)
            myTrigger = GetComponent<BoxCollider2D>();
        if (!myBlocker)
            myBlocker = transform.Find("blocker").GetComponent<BoxCollider2D>();

        if (!_HoleSprite)
            _HoleSprite = transform.Find("background").GetComponent<SpriteRenderer>();

        if (!_doorAnim)
            _doorAnim = transform.Find("Doors").GetComponent<Animator>();

        if (!_outerAnim)
            _outerAnim = transform.Find("OuterParts").GetComponent<Animator>();
    }

    /// <summary>
    /// Each named child is tinted only if it exists and has a SpriteRenderer, so elevator layouts
    /// with different sets of parts need no changes here.
    /// </summary>
    void SetTint(Color tintColour)
    {
        Transform t = transform.Find("OuterParts");
        SpriteRenderer sr;

        if (t)
        {
            {
                Transform tInner = t.transform.Find("FrameTop");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }

            {
                Transform tInner = t.transform.Find("FrameSides");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("FrameCurtain");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("Light");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("Lights");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("FrameLights");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("Podium");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("Arrow");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
            {
                Transform tInner = t.transform.Find("Button");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
        }

        // The two door panels sit under "Doors" and are tinted in the same way.
        t = transform.Find("Doors");

        if (t)
        {
            {
                Transform tInner = t.transform.Find("Door_L");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }

            {
                Transform tInner = t.transform.Find("Door_R");
                if (tInner)
                {
                    sr = tInner.gameObject.GetComponent<SpriteRenderer>();
                    if (sr) sr.color = tintColour;
                }
            }
        }

        if (_HoleSprite)
        {
            _HoleSprite.color = tintColour;
        }

        // Unlike the children above, the Floor child's SpriteRenderer is used without checking it.
        t = transform.Find("Floor");
        if (t)
        {
            sr = t.GetComponent<SpriteRenderer>();
            sr.color = tintColour;
        }
    }
}
