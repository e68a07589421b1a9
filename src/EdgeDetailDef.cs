using UnityEngine;


[System.Serializable]
public class EdgeDetailDef : MonoBehaviour
{
    /// <summary>
    /// Tells how a wall piece is shifted vertically, since all the wall sections share the same
    /// width.
    /// </summary>
    public enum VerticalAlign // since all the wall horizontal parts are the same width they need manual moving
    {   
        NoChange = 0, // e.g. elevators that go side to side and are equally high on each wall
        DownFromCeiling, // e.g. doors which are taller than windows
        UpFromFloor // e.g. windows with different heights
    }

    public VerticalAlign verticalAlign;

}
