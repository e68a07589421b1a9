/*
 * Holds a finished mission's outcome for display. Two serializable line-item types each pair a
 * locale key with a cost, and a struct's getter-only properties are fixed once its constructor
 * runs.
 */
using System.Collections.Generic;

[System.Serializable]
public class ComedyBillable
{
    public string LocaleKey;
    public int Cost;
}

[System.Serializable]
public class RecoveredItem
{
    public string LocaleKey;
    public int Cost;
}

public struct GameOverResults
{
    public enum Overall
    {
        DIED,
        COMPLETE,
        QUIT_TO_MAP
    }

    /// <summary>
    /// Arguments are mapped by meaning, not by order: rescues fills RescueTotal and completeReward
    /// fills CompleteBonus.
    /// </summary>
    public GameOverResults(Overall overall, int score, List<CaptureRecord> captureLog, List<ComedyBillable> comedyBillables, List<RecoveredItem> recoveredItems, int rescues, int rescueValue,
        int rushBonus, int completeReward, int pension, float missionTime, int cashInHand)
    {
        OverallResult = overall;
        Score = score;
        CaptureLog = captureLog;
        ComedyBillables = comedyBillables;

        RescueTotal = rescues;
        RecoveredItems = recoveredItems;
        RescueValue = rescueValue;
        RushBonus = rushBonus;

        CompleteBonus = completeReward;
        Pension = pension;

        // The cast truncates toward zero, so 125.9 seconds is stored as 125.
        MissionTime = (int) missionTime;
        CashInHand = cashInHand;
    }

    public Overall OverallResult { get; }
    public int Score { get; }
    /// <summary>
    /// Lists are stored as passed, so later changes made by the caller show through.
    /// </summary>
    public List<CaptureRecord> CaptureLog { get; }
    public List<ComedyBillable> ComedyBillables { get; }

    public List<RecoveredItem> RecoveredItems { get; }
    public int RescueTotal { get; }
    public int RescueValue { get; }
    public int CompleteBonus { get; }
    public int Pension { get; }
    public int RushBonus { get; }

    public int MissionTime { get; }
    public int CashInHand { get; }
}
