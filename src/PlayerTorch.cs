/*
 * Keeps a light on the player's fire location each physics step and eases its rotation toward a
 * target angle. SetAngle sets that target, and TurnOn/TurnOff switch the SFLight, doing nothing
 * when none is attached.
 */
using UnityEngine;

public class PlayerTorch : MonoBehaviour
{
    private SFLight myLight;

    public float rotateSpeed;
    public Vector2 offsetFromPlayer;
    public Vector2 rotateOffsetFromPlayer;

    private float targetAngle = 0.0f;

    void Start()
    {
        myLight = GetComponent<SFLight>();
    }


    private void FixedUpdate()
    {
        transform.localPosition = PlayerControls.Instance.FireLocalLocation;

        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(new Vector3(0.0f, 0.0f, targetAngle)), (Time.deltaTime * rotateSpeed));
    }

    public void SetAngle(float Angle)
    {
        // The stored target is 90 degrees past the given angle, so an Angle of 0 aims the light at
        // 90.
        targetAngle = Angle + 90.0f;
    }

    public void TurnOff()
    {
        if (!myLight)
            return;

        if (myLight.enabled)
            myLight.enabled = false;
    }

    public void TurnOn()
    {
        if (!myLight)
            return;

        if (!myLight.enabled)
            myLight.enabled = true;
    }
}
