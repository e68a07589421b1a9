/// <summary>
/// Names for the tutorial job's hand-made rooms.
/// </summary>
public static class TutorialMachine
{
    /// <summary>
    /// Indexes the tutorial RoomData's Prefabs, so the order must match that array.
    /// </summary>
    public enum TUTORIAL_ROOM
    {
        SHOOTING,
        MOVING,
        VATCRAWLER,
        PICKUP,
        EXIT
    }
}
