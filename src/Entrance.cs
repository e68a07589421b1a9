using UnityEngine;

// parent class for Door and Elevator
public class Entrance : MonoBehaviour
{
    public Direction InDirection { get; protected set; }
    public bool IsOpen { get; protected set; }
    public bool IsElevator { get; protected set; }
}
