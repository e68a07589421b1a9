/*
 * Displays one chosen lifetime statistic as a localized title, a formatted value and a checkmark.
 * Setup tilts the entry randomly the first time only, then reads the chosen statistic from
 * StatManager on every call, so each Setup shows the current number. ProcessStats maps the Stat
 * value to a localization term, a number and a display type. UpdateStat turns those into text, or
 * hides the entry when the value is zero and zero values are set to be hidden.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HandbookStat : HandbookElement
{
    /// <summary>
    /// Chosen per entry in the Inspector; Unity stores enum fields by number, so inserting or
    /// reordering members changes which statistic existing entries show.
    /// </summary>
    public enum Stat
    {
        NONE,
        Jobs_Taken,
        Success_Rate,
        Highest_Invoice,
        Highest_Promotion,
        Longest_Successful_Job,
        Shortest_Sucessful_Job,
        Total_Play_Time,
        Enemies_Killed,
        Most_Enemies_Killed,
        Enemies_Made_Angry,
        Enemies_Killed_Office,
        Enemies_Killed_Park,
        Enemies_Killed_Restaurant,
        Enemies_Killed_Factory,
        Enemies_Killed_GhostWorld,
        People_Rescued,
        Most_People_Rescued,
        People_Rescued_Office,
        People_Rescued_Park,
        People_Rescued_Restaurant,
        People_Rescued_Factory,
        Items_Picked_Up,
        Items_Recovered,
        Items_Recovered_Value,
        Time_Loops,
        Times_Beryl_Rescued,
        Times_Beryl_Not_Saved,
        Monthly_Success_Rate,
        Jobs_Passed_No_Damage,
        Jobs_Cleared,
        Challenges_Completed,
        OCD_Capture_Chain,
        Verbal_Warnings_Received,
        Highest_Capture_Combo_Multiplier,
        Times_Beryl_Caught,
        Fastest_Month_Passed,
    }

    /// <summary>
    /// Chooses how UpdateStat formats the value; Number is the default.
    /// </summary>
    enum StatType
    {
        Number,
        Percentage,
        Money,
        Time,
        Days,
        TimeSeconds
    }

    public TextMeshProUGUI _title;
    public Localize _titleLocalise;
    public TextMeshProUGUI _value;
    public Image _checkmark;
    [Space(5)]
    public Stat _stat = Stat.NONE;
    /// <summary>
    /// When set, a value of exactly 0 hides the title, value and checkmark instead of showing 0.
    /// </summary>
    public bool _dontDisplayOnZeroValue = false;
    RectTransform _rectTransform;

    bool m_handbookOpen = false;
    /// <summary>
    /// Keeps the random tilt fixed across later Setup calls.
    /// </summary>
    bool m_angleOnce = false;

    private void Update()
    {
    }

    public override void Setup()
    {
        if(!m_angleOnce)
        {
            m_angleOnce = true;
            _rectTransform = GetComponent<RectTransform>();
            _rectTransform.localRotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-1f, 1f)));
        }
        ProcessStats();
    }


    void ProcessStats()
    {
        switch (_stat)
        {
            // NONE and unhandled values pass an empty term and a value of 0, which
            // _dontDisplayOnZeroValue can hide.
            case Stat.NONE:
                UpdateStat(string.Empty, 0);
                break;
            case Stat.Jobs_Taken:
                UpdateStat("STAT_JOBS_TAKEN", StatManager.Instance.GetJobsStarted());
                break;
            case Stat.Success_Rate:
                // Guarded so a player with no jobs started gets 0% instead of a division by zero;
                // for example, 3 passed of 4 started gives 75, shown as 75%.
                float jobsStarted = StatManager.Instance.GetJobsStarted();
                if(jobsStarted > 0)
                {
                    UpdateStat("STAT_SUCCESS_RATE", (((float)StatManager.Instance.GetJobsPassed() / (float)StatManager.Instance.GetJobsStarted()) * 100), StatType.Percentage);
                }
                else
                {
                    UpdateStat("STAT_SUCCESS_RATE", 0, StatType.Percentage);
                }
                break;
            case Stat.Highest_Invoice:
                UpdateStat("STAT_HIGHEST_INVOICE", StatManager.Instance.GetHighestInvoice(), StatType.Money);
                break;
            case Stat.Highest_Promotion:
                UpdateStat("STAT_HIGHEST_PROMOTION", StatManager.Instance.GetHighestPlayerPromotion());
                break;
            case Stat.Longest_Successful_Job:
                UpdateStat("STAT_LONGEST_SUCCESSFUL_JOB", StatManager.Instance.GetLongestSuccessfulJob(), StatType.TimeSeconds);
                break;
            case Stat.Shortest_Sucessful_Job:
                UpdateStat("STAT_SHORTEST_SUCCESSFUL_JOB", StatManager.Instance.GetFastestSuccessfulJob(), StatType.TimeSeconds);
                break;
            case Stat.Total_Play_Time:
                UpdateStat("STAT_TOTAL_PLAY_TIME", StatManager.Instance.GetTotalPlayTime(), StatType.Time);
                break;
            case Stat.Enemies_Killed:
                UpdateStat("STAT_ENEMIES_KILLED", StatManager.Instance.GetTotalEnemiesKilled());
                break;
            case Stat.Most_Enemies_Killed:
                UpdateStat("STAT_MOST_ENEMIES_KILLED", StatManager.Instance.GetMostEnemiesKilledOnAJob());
                break;
            case Stat.Enemies_Made_Angry:
                UpdateStat("STAT_ANGRY_ENEMIES", StatManager.Instance.GetAngryEnemies());
                break;
            case Stat.Enemies_Killed_Office:
                UpdateStat("STAT_ENEMIES_KILLED_OFFICE", StatManager.Instance.GetTotalEnemiesKilled(JobEnvironment.Office));
                break;
            case Stat.Enemies_Killed_Park:
                UpdateStat("STAT_ENEMIES_KILLED_PARK", StatManager.Instance.GetTotalEnemiesKilled(JobEnvironment.Park));
                break;
            case Stat.Enemies_Killed_Restaurant:
                UpdateStat("STAT_ENEMIES_KILLED_RESTAURANT", StatManager.Instance.GetTotalEnemiesKilled(JobEnvironment.Restaurant));
                break;
            case Stat.Enemies_Killed_Factory:
                // The factory entries read the Industrial environment.
                UpdateStat("STAT_ENEMIES_KILLED_FACTORY", StatManager.Instance.GetTotalEnemiesKilled(JobEnvironment.Industrial));
                break;
            case Stat.Enemies_Killed_GhostWorld:
                UpdateStat("STAT_ENEMIES_KILLED_GHOST_DIMENSION", StatManager.Instance.GetTotalEnemiesKilled(JobEnvironment.Ghost));
                break;
            case Stat.People_Rescued:
                UpdateStat("STAT_PEOPLE_RESCUED", StatManager.Instance.GetTotalPeopleRescued());
                break;
            case Stat.Most_People_Rescued:
                UpdateStat("STAT_MOST_PEOPLE_RESCUED", StatManager.Instance.GetMostPeopleRescuedOnAJob());
                break;
            case Stat.People_Rescued_Office:
                UpdateStat("STAT_PEOPLE_RESCUED_OFFICE", StatManager.Instance.GetTotalPeopleRescuedInAnEnvironment(JobEnvironment.Office));
                break;
            case Stat.People_Rescued_Park:
                UpdateStat("STAT_PEOPLE_RESCUED_PARK", StatManager.Instance.GetTotalPeopleRescuedInAnEnvironment(JobEnvironment.Park));
                break;
            case Stat.People_Rescued_Restaurant:
                UpdateStat("STAT_PEOPLE_RESCUED_RESTAURANT", StatManager.Instance.GetTotalPeopleRescuedInAnEnvironment(JobEnvironment.Restaurant));
                break;
            case Stat.People_Rescued_Factory:
                UpdateStat("STAT_PEOPLE_RESCUED_FACTORY", StatManager.Instance.GetTotalPeopleRescuedInAnEnvironment(JobEnvironment.Industrial));
                break;
            case Stat.Items_Picked_Up:
                UpdateStat("STAT_ITEMS_PICKED_UP", StatManager.Instance.GetTotalItemsCollected());
                break;
            case Stat.Items_Recovered:
                UpdateStat("STAT_ITEMS_RECOVERED", StatManager.Instance.GetTotalItemsReclaimed());
                break;
            case Stat.Items_Recovered_Value:
                UpdateStat("STAT_ITEMS_RECOVERED_VALUE", StatManager.Instance.GetTotalItemsReclaimedValue(), StatType.Money);
                break;
            case Stat.Time_Loops:
                // Time loops count months ended, and the Beryl rescued and not-saved entries use
                // months passed and months failed under the month terms.
                UpdateStat("STAT_TIME_LOOPS", StatManager.Instance.GetMonthsEnded());
                break;
            case Stat.Times_Beryl_Rescued:
                UpdateStat("STAT_MONTHS_PASSED", StatManager.Instance.GetMonthsPassed());
                break;
            case Stat.Times_Beryl_Not_Saved:
                UpdateStat("STAT_MONTHS_FAILED", StatManager.Instance.GetMonthsFailed());
                break;
            case Stat.Monthly_Success_Rate:
                // Same guard as Success_Rate, dividing months passed by months ended; 1 of 3 gives
                // 33.3, shown as 33%.
                float monthStarted = StatManager.Instance.GetMonthsEnded();
                if (monthStarted > 0)
                {
                    UpdateStat("STAT_MONTHLY_SUCCESS_RATE", (((float)StatManager.Instance.GetMonthsPassed() / (float)StatManager.Instance.GetMonthsEnded()) * 100), StatType.Percentage);
                }
                else
                {
                    UpdateStat("STAT_MONTHLY_SUCCESS_RATE", 0, StatType.Percentage);
                }
                break;
            case Stat.Fastest_Month_Passed:
                // Shown through the UI_DAYS translation rather than as a plain number.
                UpdateStat("STAT_FASTEST_MONTH_PASSED", StatManager.Instance.GetFastestMonthPassed(), StatType.Days);
                break;
            case Stat.Jobs_Passed_No_Damage:
                UpdateStat("STAT_JOBS_NO_DAMAGE", StatManager.Instance.GetJobsPassedNoDamage());
                break;
            case Stat.Jobs_Cleared:
                UpdateStat("STAT_JOBS_CLEARED", StatManager.Instance.GetJobsCleared());
                break;
            case Stat.Challenges_Completed:
                UpdateStat("STAT_CHALLENGES_COMPLETED", StatManager.Instance.GetChallengesCompleted());
                break;
            case Stat.OCD_Capture_Chain:
                UpdateStat("STAT_OCD_CHAIN", StatManager.Instance.GetOCDKillStreak());
                break;
            case Stat.Verbal_Warnings_Received:
                UpdateStat("STAT_VERBAL_WARNINGS", StatManager.Instance.GetVerbalWarnings());
                break;
            case Stat.Highest_Capture_Combo_Multiplier:
                UpdateStat("STAT_COMBO_MULTIPLIER", StatManager.Instance.GetComboKillStreak());
                break;
            case Stat.Times_Beryl_Caught:
                UpdateStat("STAT_TIMES_BERYL_CAUGHT", StatManager.Instance.GetBerylCaptures());
                break;
            default:
                UpdateStat(string.Empty, 0);
                break;
        }
    }


    /// <summary>
    /// Defaults to StatType.Number when no type is passed.
    /// </summary>
    void UpdateStat(string LocKey, float value, StatType type = StatType.Number)
    {
        // Exact comparison with 0, so a small nonzero percentage such as 0.4 still shows, as 0%.
        if (value == 0 && _dontDisplayOnZeroValue)
        {
            _title.enabled = false;
            _value.enabled = false;
            _checkmark.enabled = false;
            return;
        }
        _title.enabled = true;
        _value.enabled = true;
        _checkmark.enabled = true;

        // For Japanese the maximum title size is set to the minimum, so auto-sizing cannot enlarge
        // the title; other languages restore the maximum to 36.
        if (LanguageManager.CurrentLanguage == Languages.Japanese)
        {
            _title.fontSizeMax = _title.fontSizeMin;
        }
        else
        {
            //The default value in the prefab.
            _title.fontSizeMax = 36;
        }


        // Setting the Localize term lets that component fill the title with the translated text.
        _titleLocalise.Term = LocKey;
        if (type == StatType.Time)
        {
            // Time and TimeSeconds drop any fraction before formatting, so 90.7 becomes 90.
            _value.text = AWUtils.FormatToHoursMinutes((int)value);
        }
        else if (type == StatType.TimeSeconds)
        {
            _value.text = AWUtils.FormatToMinutesSeconds((int)value);
        }
        else if (type == StatType.Days)
        {
            // The UI_DAYS translation is used as a format string, with the value as its first
            // argument.
            _value.text = string.Format(LocalizationManager.GetTranslation("UI_DAYS"), value);
        }
        else
        {
            // n0 adds the current culture's group separators and rounds to a whole number; in an
            // English culture 1234567.6 becomes 1,234,568.
            string leadingSymbol = "{0:n0}";

            if(type == StatType.Percentage)
            {
                leadingSymbol = "{0:n0}%";
            }

            if (type == StatType.Money)
            {
                // Money always gets a pound sign prefix, whatever the language.
                leadingSymbol = "£{0:n0}";
            }

            _value.text = string.Format(leadingSymbol, value);
        }
    }
}
