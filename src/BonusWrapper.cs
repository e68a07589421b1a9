/// <summary>
/// Serializable value type pairing a PlayerBonus with an integer use count, both set through its
/// constructor.
/// </summary>
[System.Serializable]
public struct BonusWrapper
{
    public PlayerBonus Bonus;
    public int UseCount;

    public BonusWrapper(PlayerBonus bonus, int useCount)
    {
        Bonus = bonus;
        UseCount = useCount;
    }
}
