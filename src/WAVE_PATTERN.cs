/// <summary>
/// Indexes RoomData.TutorialWaveDefinitions, so the order must match that array. ONE (0) is the
/// wave of a tutorial room that Room.GenerateEnemies gives no pattern of its own.
/// </summary>
public enum WAVE_PATTERN
{
    ONE,
    ONE_MELEE,
    TWO_MELEE,
    THREE_MELEE,
    FOUR_MELEE,
    FIVE_MELEE,
    SIX_MELEE
}
