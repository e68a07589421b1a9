using System;

/// <summary>
/// One worker of the company and what they have earned this week; saved with the shared state.
/// </summary>
[Serializable]
public class Employee
{
    public enum ControlModes
    {
        Human
    }

    public string FullName;
    public string ShortName;

    public ControlModes ControlMode { get; private set; }
    public int Earnings { get; private set; }

    public Employee(ControlModes controlMode, int earnings)
    {
        ControlMode = controlMode;
        Earnings = earnings;
    }

    public void AddEarnings(int amount)
    {
        Earnings += amount;
    }

    /// <summary>
    /// Earnings count one week, so a new week starts them from zero.
    /// </summary>
    public void ResetEarnings()
    {
        Earnings = 0;
    }
}
