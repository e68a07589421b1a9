using UnityEngine;
/// <summary>
///  Attach to track decors that need to flip which way they are facing.
/// </summary>
public class TrackCustomization : MonoBehaviour
{
    [Space]
    [Tooltip("Use this to easily switch the direction of the specific track piece")]
    [SerializeField] Direction m_Direction;

    //-- Debug --//
    [Space]
    [Header("Debug")]
    [SerializeField] bool updateOnRuntime;

    /// <summary>
    /// Start reads this once; SetupDirection throws if the object has no AreaEffector2D.
    /// </summary>
    private AreaEffector2D areaEffector; //* Used if object has an area effector @ start 
    private enum Direction
    {
        Up,
        Down,
        Right,
        Left,

    }

    /// <summary>
    /// Direction is applied once at start; changes in the inspector apply at runtime only while
    /// updateOnRuntime is set.
    /// </summary>
    void Start()
    {
        areaEffector = gameObject.GetComponent<AreaEffector2D>();
        SetupDirection();
    }

    void Update()
    {
        if (updateOnRuntime)
            SetupDirection();
    }

    private void SetupDirection()
    {
        switch (m_Direction)
        {
            case Direction.Up:
                // forceAngle is in degrees, counterclockwise from the positive x axis: 0 means
                // right, 90 up, 180 left and -90 down.
                areaEffector.forceAngle = 90;
                break;
            case Direction.Down:
                areaEffector.forceAngle = -90;
                break;
            case Direction.Right:
                areaEffector.forceAngle = 0;
                break;
            case Direction.Left:
                areaEffector.forceAngle = 180;
                break;
        }
    }
}
