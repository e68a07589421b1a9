/*
 * Singleton that jitters the camera's local x position with a magnitude that decays over time,
 * vibrates the controllers of player slots 0 and 1 through Rewired, plays an elastic zoom "pop",
 * and tilts the camera. TriggerShake raises the magnitude and starts rumble. Update lowers it by
 * _shakeDecayRate per second and calls StopShake when it reaches zero. StopShake recentres the
 * camera and stops vibration on every joystick of both players. The screenshake and rumble save
 * options switch the visual and controller parts off separately.
 */
using DG.Tweening;
using UnityEngine;
using Rewired;
using UnityEngine.Events;

public class CameraShake : MonoBehaviour
{
    public static CameraShake Instance;
    public float _shakeDecayRate = 1;
    public bool IsShaking
    {
        get
        {
            if (_shakeAmt > 0)
            {
                return true;
            }
            return false;
        }
    }

    public float _popMultiplier = 2;
    public float _popTime = 1;

    private float _shakeAmt;
    private float _lastRandomAngle;
    private Vector3 _shake;
    private Player player;
    private Camera m_camera;

    public float _padRumbleMultiplier = 1;

    void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_camera = GetComponent<Camera>();
    }

    // Update is called once per frame
    void Update()
    {
        if (_shakeAmt > 0)
        {
            // For example, a decay rate of 1 and a magnitude of 0.5 end the shake after half a
            // second.
            _shakeAmt -= _shakeDecayRate * Time.deltaTime;

            if (_shakeAmt <= 0)
            {
                StopShake();
            }
            else
            {
                // With screenshake off the magnitude still decays, but the local position is not
                // moved.
                if (SaveManager.Save.Options.m_Screenshake)
                {
                    _shake = Vector3.zero;
                    _shake.x += Random.Range(-_shakeAmt, _shakeAmt);
                    transform.localPosition = _shake;
                }
                else
                {
                    _shake = Vector3.zero;
                }
            }
        }
    }

    public void TriggerPop(float Magnitude)
    {
        // Drops the size below the target by Magnitude * _popMultiplier and springs back over
        // _popTime. For example, target 260, magnitude 5 and multiplier 2 start the pop at 250.
        // This tween is not stored, so CameraMover's zooms do not cancel it.
        m_camera.orthographicSize = CameraMover.Instance.CameraTargetSize - (Magnitude * _popMultiplier);

        DOTween.To(() => m_camera.orthographicSize, x => m_camera.orthographicSize = x,
             CameraMover.Instance.CameraTargetSize, _popTime).SetEase(Ease.OutElastic);

        StopShake();
    }

    ////index = 0 is player 0
    public void TriggerShake(float Magnitude, int PlayerIndex = -1)
    {
        // A weaker shake is ignored while a stronger one runs. The magnitude is set before the
        // rumble check, so the rumble option does not affect the visual shake.
        if (Magnitude <= _shakeAmt)
        {
            return;
        }
        _shakeAmt = Magnitude;

        if (!SaveManager.Save.Options.m_Rumble)
        {
            return;
        }

        // -1 means rumble both player slots.
        if (PlayerIndex == -1)
        {
            for (int i = 0; i < 2; i++)
            {
                RumblePlayer(Magnitude, i);
            }
        }
        else
        {
            RumblePlayer(Magnitude, PlayerIndex);
        }
    }

    public void StopShake()
    {
        _shakeAmt = 0;
        transform.localPosition = Vector3.zero;

        //Turn off rumble for players
        for (int i = 0; i < 2; i++)
        {
            player = null;
            if (ReInput.players != null)
            {
                player = ReInput.players.GetPlayer(i);
            }
            if (player != null)
            {
                foreach (Joystick j in player.controllers.Joysticks)
                {
                    j.StopVibration();
                }
            }
        }
    }

    public void DoRandomAngle()
    {
        // Angle is 1 to 3 degrees, and its sign flips whenever the last angle was positive. The
        // first call is positive because _lastRandomAngle starts at zero.
        float angle = 1 + Random.Range(0f, 2f);

        if (_lastRandomAngle > 0)
        {
            angle *= -1;
        }

        _lastRandomAngle = angle;

        transform.localEulerAngles = new Vector3(0, 0, angle);
    }

    public void ResetAngle()
    {
        transform.localEulerAngles = Vector3.zero;
    }

    ////PlayerIndex 0 = Player0, 1 = GhostPlayer
    private void RumblePlayer(float Magnitude, int PlayerIndex)
    {
        // Slot 0 rumbles only when the main player uses a controller. Slot 1 also requires the
        // ghost player to exist.
        if (PlayerIndex > 1 || PlayerIndex < 0)
        {
            return;
        }
        if (PlayerIndex == 0 && PlayerControls.Instance.UsingController == false)
        {
            return;
        }
        if (PlayerIndex == 1)
        {
            if (PlayerGhostControls.Instance.UsingController == false || PlayerGhostControls.Instance.ShouldExist == false)
            {
                return;
            }
        }

        player = null;
        if (ReInput.players != null)
        {
            player = ReInput.players.GetPlayer(PlayerIndex);
        }
        if (player == null)
        {
            return;
        }

        // The same strength goes to motor 0 and, when present, motor 1.
        float p = Magnitude * _padRumbleMultiplier;

        if (player != null)
        {
            foreach (Joystick j in player.controllers.Joysticks)
            {
                if (!j.supportsVibration)
                {
                    continue;
                }

                if (j.vibrationMotorCount > 0)
                {
                    j.SetVibration(0, p);
                }

                if (j.vibrationMotorCount > 1)
                {
                    j.SetVibration(1, p);
                }
            }
        }
    }
}
