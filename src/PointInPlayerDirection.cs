using UnityEngine;

public class PointInPlayerDirection : MonoBehaviour
{
    /// <summary>
    /// Parent and position to the players vacuum/gun
    /// </summary>
    private void Awake()
    {
        // As a child with its local transform reset, it follows the vacuum's position and aim.
        transform.SetParent(PlayerControls.Instance.Vacuum.transform);
        transform.localPosition = Vector3.zero;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.Euler(0, 0, 0);
    }
}
