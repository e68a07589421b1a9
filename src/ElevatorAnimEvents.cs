/*
 * Public parameterless methods that animation events can call to play elevator, factory or
 * restaurant door sounds, or to shake the camera, through the AudioManager and CameraShake
 * singletons.
 */
using UnityEngine;

public class ElevatorAnimEvents : MonoBehaviour
{
    public void PlayOpenNoise()
    {
        AudioManager.Instance.PlayElevatorOpen();
    }

    public void PlayCloseNoise()
    {
        AudioManager.Instance.PlayElevatorClose();
    }

    public void PlayBellNoise()
    {
        AudioManager.Instance.PlayElevatorBell();
    }

    public void ShakeCamera()
    {
        CameraShake.Instance.TriggerShake(3.0f);
    }

    public void PlayFactoryOpen()
    {
        AudioManager.Instance.PlayFactoryDoor();
    }

    public void PlayRestaurantOpen()
    {
        AudioManager.Instance.PlayRestaurantDoor();
    }
}
