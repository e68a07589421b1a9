/*
 * Moves the main camera to follow the player inside the current room's bounds, leaning toward the
 * aim direction, and runs the room-change, elevator, level-up and death zooms. MoveToRoom stores
 * the room bounds, snaps the camera to a start position and turns following off. RoomMoveComplete
 * turns it back on, either called directly or through TransitionComplete when the first transition
 * assistant's SmoothLine effect ends. While following is on, LateUpdate eases the camera toward a
 * clamped target each frame, refreshes the cached world bounds and then clears AimAngle. Every
 * zoom goes through the shared orthographicTween handle, so starting one zoom cancels the previous
 * one.
 */
using DG.Tweening;
using UnityEngine;
using CameraTransitions;
using UnityEngine.UI;

public class CameraMover : MonoBehaviour
{
    public static CameraMover Instance;
    public static float DEFAULT_TRANSITION_TIME = 0.2f;
    /// <summary>
    /// Sentinel meaning "no aim this frame". GetNormalRoomPosition skips the aim offset while
    /// AimAngle holds this value.
    /// </summary>
    private const float DEFAULT_AIM_ANGLE = -9999f;
    [Space(5)]
    [Header("References")]
    public Camera m_camera;
    public Transform m_audio;

    [Space(5)]
    [Header("General Movement")]
    [Tooltip("How far to move in the direction the player is aiming")]
    public Vector2 AimDistance;
    [Tooltip("How far in from the room walls to clamp the camera")]
    public Vector2 RoomInteriorBound;
    [Tooltip("How fast to move")]
    public float _scrollSpeed;

    [Space(5)]
    [Header("Elevator Entrance/Exit")]
    [Tooltip("How zoomed in?")]
    public float _elevatorOrthographicSize;
    [Tooltip("How long to zoom out?")]
    public float _elevatorZoomOutTime;
    [Tooltip("How long to zoom in?")]
    public float _elevatorZoomInTime;

    [Space(5)]
    [Header("Level Up")]
    [Tooltip("How zoomed in?")]
    public float _levelUpOrthographicSize;
    [Tooltip("How long to zoom in?")]
    public float _levelUpZoomInTime;
    [Tooltip("How long to zoom out?")]
    public float _levelUpZoomOutTime;

    [Space(5)]
    [Header("Die")]
    [Tooltip("How zoomed in?")]
    public float _dieOrthographicSize;
    [Tooltip("How long to zoom in?")]
    public float _dieZoomInTime;

    [Space(5)]
    [Header("Room Transitions")]
    public Camera _transitionCamera;
    public CameraTransitionsAssistant[] _roomTransition;
    public RawImage _uiImage;


    /// <summary>
    /// Starts at (-1,-1) so that the first MoveToRoom call for a room with any other index passes
    /// the index check.
    /// </summary>
    private IntVector2 _currentIndex = new IntVector2(-1, -1);
    /// <summary>
    /// Follow switch. MoveToRoom and the elevator methods clear it, and RoomMoveComplete sets it.
    /// </summary>
    private bool _doZoomAndScroll = false;
    private Vector3 _roomPos;
    private Vector2 _roomBoundsMin;
    private Vector2 _roomBoundsMax;
    /// <summary>
    /// Smoothed camera position that gets written to the transform. It is kept between frames as
    /// the starting point of the next easing step.
    /// </summary>
    private Vector3 _moveTargetPos;
    /// <summary>
    /// Scratch value for the desired position before smoothing.
    /// </summary>
    private Vector2 _tempMoveTargetPos;

    private float _originalCameraSize;//The camera size without sizeMultiplier. Assumes anyone who wants changes will use CameraTargetSize instead of querying the camera directly
    private float _cameraTargetSizeMultiplier;
    public float AimAngle { get; set; }
    public float CameraTargetSize { get; private set; }
    /// <summary>
    /// World-space corners of the viewport box from (0.2, 0.1) to (0.8, 0.8). GetNormalRoomPosition
    /// treats this box as a dead zone the player must stay inside.
    /// </summary>
    public Vector2 CameraWorldMinBound { get; private set; }
    public Vector2 CameraWorldMaxBound { get; private set; }

    private Tween orthographicTween;

    private RenderTexture _transitionTexture;

    void Awake()
    {
        // A second instance destroys its whole GameObject, not just this component.
        if(Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    void Start()
    {
        // Fixed base size, so CameraTargetSize becomes 260 times the multiplier.
        _originalCameraSize = 260;
        SetTargetSizeMultiplier(1);

        // Only the first assistant's end event is subscribed, so only that assistant can restore
        // following.
        _roomTransition[0].cameraTransition.transitionEndEvent += TransitionComplete;

        // Forced because the default _lastTestedPosition could equal the start position, which
        // would skip the first bounds calculation.
        UpdateCameraWorldBounds(true);
    }

    void LateUpdate()
    {
        if (_doZoomAndScroll && GameGlobals.Instance.IsPlaying())
        {
            GetNormalRoomPosition(PlayerControls.Instance.transform.position);
        }
        // Cleared after use, so the aim offset applies only in frames where another script sets
        // AimAngle before LateUpdate runs.
        AimAngle = DEFAULT_AIM_ANGLE;

        { //calculate any bounds box assumption
            UpdateCameraWorldBounds(false);
        }
    }

    private void GetNormalRoomPosition(Vector3 testPos, bool snap = false)
    {
        _tempMoveTargetPos = testPos;

        if (AimAngle != DEFAULT_AIM_ANGLE)
        {
            // Converts (90 - AimAngle) degrees to radians. AimAngle 0 offsets the target straight
            // up by AimDistance.y, and AimAngle 90 offsets it right by AimDistance.x, so the angle
            // is measured clockwise from up.
            _tempMoveTargetPos.x += Mathf.Cos(((-AimAngle) + 90) * (Mathf.PI / 180)) * AimDistance.x;
            _tempMoveTargetPos.y += Mathf.Sin(((-AimAngle) + 90) * (Mathf.PI / 180)) * AimDistance.y;
        }


        bool xClamped = false;
        bool yClamped = false;

        // Keeps the target RoomInteriorBound in from each wall. If a room is narrower than twice
        // the margin, both checks fire and the max-side clamp wins because it runs second.
        if (_tempMoveTargetPos.x <= _roomBoundsMin.x + RoomInteriorBound.x)
        {
            _tempMoveTargetPos.x = _roomBoundsMin.x + RoomInteriorBound.x;
            xClamped = true;
        }

        if(_tempMoveTargetPos.x >= _roomBoundsMax.x - RoomInteriorBound.x)
        {
            _tempMoveTargetPos.x = _roomBoundsMax.x - RoomInteriorBound.x;
            xClamped = true;
        }

        if(_tempMoveTargetPos.y <= _roomBoundsMin.y + RoomInteriorBound.y)
        {
            _tempMoveTargetPos.y = _roomBoundsMin.y + RoomInteriorBound.y;
            yClamped = true;
        }

        if (_tempMoveTargetPos.y >= _roomBoundsMax.y - RoomInteriorBound.y)
        {
            _tempMoveTargetPos.y = _roomBoundsMax.y - RoomInteriorBound.y;
            yClamped = true;
        }

        //not-moving hierarchy:
        //if trying to snap, snap
        //if target is same as we are, dont update from target
        if (snap)
        {
            _moveTargetPos.x = _tempMoveTargetPos.x;
            _moveTargetPos.y = _tempMoveTargetPos.y;
        }
        else
        {
            if (_tempMoveTargetPos.x != _moveTargetPos.x)
            {
                _moveTargetPos.x = _moveTargetPos.x + ((_tempMoveTargetPos.x - _moveTargetPos.x) * Time.deltaTime * _scrollSpeed);
            }
            if (_tempMoveTargetPos.y != _moveTargetPos.y)
            {
                _moveTargetPos.y = _moveTargetPos.y + ((_tempMoveTargetPos.y - _moveTargetPos.y) * Time.deltaTime * _scrollSpeed);
            }
        }

        // Keeps the camera's own depth, since the target carries only x and y.
        _moveTargetPos.z = transform.position.z;
        transform.position = _moveTargetPos;
        // Recomputes the dead-zone box at the new position before it is checked below.
        UpdateCameraWorldBounds(false);

        //get camera limits, find any out-of-room amount, add to gettargetpos
        if (!xClamped)
        {
            if (testPos.x < CameraWorldMinBound.x)
            {
                _moveTargetPos.x -= (CameraWorldMinBound.x - testPos.x);
            }
            if (testPos.x > CameraWorldMaxBound.x)
            {
                _moveTargetPos.x -= (CameraWorldMaxBound.x - testPos.x);
            }
        }

        if(!yClamped)
        {
            if (testPos.y < CameraWorldMinBound.y)
            {
                _moveTargetPos.y -= (CameraWorldMinBound.y - testPos.y);
            }
            if (testPos.y > CameraWorldMaxBound.y)
            {
                _moveTargetPos.y -= (CameraWorldMaxBound.y - testPos.y);
            }
        }

        transform.position = _moveTargetPos;
    }

    /// <summary>
    /// Position at which the bounds were last computed, used to skip work when the camera has not
    /// moved.
    /// </summary>
    private Vector3 _lastTestedPosition;
    private void UpdateCameraWorldBounds(bool Force)
    {
        // Recomputes only when the position changed or Force is set. A size change alone does not
        // refresh the bounds.
        if(_lastTestedPosition != transform.position || Force)
        {
            CameraWorldMinBound = m_camera.ViewportToWorldPoint(new Vector3(.2f, .1f, m_camera.nearClipPlane));
            CameraWorldMaxBound = m_camera.ViewportToWorldPoint(new Vector3(.8f, .8f, m_camera.nearClipPlane));
            _lastTestedPosition = transform.position;
        }
    }

    /// <summary>
    /// Renders one frame of the main camera into a screen-sized texture and shows it on _uiImage.
    /// The texture is created on the first call and reused afterward. targetTexture and
    /// RenderTexture.active are cleared afterward so the camera draws to the screen again.
    /// </summary>
    public void GrabTransitionTexture()
    {
        if (_transitionTexture == null)
        {
            _transitionTexture = new RenderTexture(Screen.width, Screen.height, 24, RenderTextureFormat.ARGB32);
            _transitionTexture.useMipMap = false;
            _transitionTexture.antiAliasing = 1;
        }

        RenderTexture.active = _transitionTexture;

        m_camera.targetTexture = _transitionTexture;

        m_camera.Render();
        m_camera.targetTexture = null;

        RenderTexture.active = null;

        _uiImage.texture = _transitionTexture;
    }

    /// <summary>
    /// Acts only on a room change, a zero transition_time or force. Room bounds are the room origin
    /// plus its local BoundsMin and BoundsMax. Both branches cancel position tweens and snap the
    /// camera to startPos. A positive time with a real direction also plays the transition effect
    /// at that direction's NSWE index.
    /// </summary>
    public void MoveToRoom(Room room, float transition_time, Vector3 startPos, Direction direction = Direction.Invalid, bool force = false)
    {
        if (_currentIndex != room.RoomIndex || transition_time == 0 || force)
        {
            _currentIndex = room.RoomIndex;

            //actual current position - real world position
            _roomPos = room.Origin();
            // Fixed camera depth, also applied to startPos below.
            _roomPos.z = -100;
            _roomBoundsMin = new Vector2(_roomPos.x + room.BoundsMin.x, _roomPos.y + room.BoundsMin.y);
            _roomBoundsMax = new Vector2(_roomPos.x + room.BoundsMax.x, _roomPos.y + room.BoundsMax.y);
            startPos.z = -100;

            if (transition_time > 0)
            {
                transform.DOKill();
                GetNormalRoomPosition(startPos, true);

                if (direction != Direction.Invalid)
                {
                    int dir_index = DirectionMethods.ToInt_NSWE(direction);
                    _roomTransition[dir_index].ExecuteTransition();
                }
            }
            else
            {
                transform.DOKill();
                GetNormalRoomPosition(startPos, true);
            }

            CameraShake.Instance.StopShake();
            // The parallax receives the room bounds already shrunk by RoomInteriorBound, which is
            // the same range the camera target is clamped to.
            ParallaxHolder.Instance.SetRoomData(_roomPos, new Vector2(_roomBoundsMin.x + RoomInteriorBound.x, _roomBoundsMin.y + RoomInteriorBound.y),
                new Vector2(_roomBoundsMax.x - RoomInteriorBound.x, _roomBoundsMax.y - RoomInteriorBound.y), _originalCameraSize, room);

            // Following stays off until RoomMoveComplete runs.
            _doZoomAndScroll = false;
        }
    }

    public void TransitionComplete(CameraTransitionEffects transition)
    {
        // Ends of other effect types are ignored.
        if(transition == CameraTransitionEffects.SmoothLine)
        {
            RoomMoveComplete();
        }
    }

    public void RoomMoveComplete()
    {
        _doZoomAndScroll = true;
        // Restarts easing from where the camera actually is, not from a stale target.
        _moveTargetPos = transform.position;
    }

    /// <summary>
    /// Turns following off, then tweens position and size together over _elevatorZoomInTime.
    /// </summary>
    public void EnterElevator(Vector2 enterPos)
    {
        _doZoomAndScroll = false;

        Vector3 pos = new Vector3(enterPos.x, enterPos.y, transform.position.z);
        transform.DOKill();
        transform.DOMove(pos, _elevatorZoomInTime);

        orthographicTween?.Kill();
        orthographicTween = DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
            _elevatorOrthographicSize, _elevatorZoomInTime);
    }

    /// <summary>
    /// Snaps to the exit point already zoomed in. EndExitElevator later zooms back out to
    /// CameraTargetSize. Following is not turned back on here.
    /// </summary>
    public void ExitElevator(Vector2 exitPos)
    {
        _doZoomAndScroll = false;

        Vector3 pos = exitPos;
        pos.z = transform.position.z;
        transform.DOKill();
        transform.position = pos;

        orthographicTween?.Kill();
        m_camera.orthographicSize = _elevatorOrthographicSize;

    }

    public void EndExitElevator()
    {
        orthographicTween?.Kill();
        orthographicTween = DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
            CameraTargetSize, _elevatorZoomOutTime);
    }

    /// <summary>
    /// Changes only the stored target: for example, multiplier 1.5 gives 390. Later zoom-outs and
    /// CameraShake.TriggerPop read this value.
    /// </summary>
    public void SetTargetSizeMultiplier(float multiplier)
    {
        _cameraTargetSizeMultiplier = multiplier;

        CameraTargetSize = _originalCameraSize * _cameraTargetSizeMultiplier;
    }

    /// <summary>
    /// Zooms in and moves to the player's body centre over the same duration.
    /// </summary>
    public void LevelUpSize()
    {
        orthographicTween?.Kill();
        orthographicTween = DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
            _levelUpOrthographicSize, _levelUpZoomInTime);

        Vector3 pos = new Vector3(PlayerControls.Instance.CentreBody.x, PlayerControls.Instance.CentreBody.y, transform.position.z);
        transform.DOKill();
        transform.DOMove(pos, _levelUpZoomInTime);

    }

    public void EndLevelUp()
    {
        orthographicTween?.Kill();
        orthographicTween = DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
            CameraTargetSize, _levelUpZoomOutTime);

        // Makes following ease from the current spot rather than from the pre-level-up target.
        SetCurrentPosAsBase();
    }

    /// <summary>
    /// Changes only the size and leaves the position as it is.
    /// </summary>
    public void DieSize()
    {
        orthographicTween?.Kill();
        orthographicTween = DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
            _dieOrthographicSize, _dieZoomInTime);
    }

    public void SetCurrentPosAsBase()
    {
        _moveTargetPos = transform.position;
    }

    /// <summary>
    /// Does not change the follow switch. If following is on, LateUpdate also writes the position
    /// every frame.
    /// </summary>
    public void MoveToPosition(Vector2 position, float time)
    {
        Vector3 pos = new Vector3(position.x, position.y, transform.position.z);
        transform.DOKill();
        transform.DOMove(pos, time);
    }
}
