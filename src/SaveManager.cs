/*
 * Singleton that holds the current save in a static field and stores it as a BinaryFormatter blob,
 * one file per slot under the persistent data path. It copies that data into or out of the stat,
 * challenge and bonus managers. Saving is deferred: RequestSave shows the save icon and sets a
 * flag, and the next Update writes the file and tells the icon the save ended. Load falls back to
 * a fresh save when the slot's file is missing or yields nothing. The slot chosen with
 * SetSaveSlot, 5 until set, decides which file Load and saves use.
 */
using Newtonsoft.Json;
using UnityEngine;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance;
    public static SaveData Save;

    /// <summary>
    /// Inspector toggle: when ticked, the next Update copies the live save into _debugSave once and
    /// then unticks itself.
    /// </summary>
    public bool m_updateDebugSaveValues;

    public bool SlotHasBeenSelected { get => _slotHasBeenSelected; set => _slotHasBeenSelected = value; }

    [SerializeField]
    private SaveData _debugSave;

    [Space(5)]
    [SerializeField]
    private bool _slotHasBeenSelected;

    [SerializeField]
    private bool _wantToSave = false;

    private const string m_mountName = "saveData";

    /// <summary>
    /// Filled with the save directory and the slot number; for example, slot 2 gives savegame2.sav
    /// inside the saveData folder.
    /// </summary>
    private const string m_SaveGameFile = "{0}savegame{1}.sav";

    private static int m_SaveSlot = 5;
    private static string saveDataPath;

    /// <summary>
    /// Initial capacity of the serialization stream, 491520 bytes or 480 KiB; the stream grows if
    /// the data is larger.
    /// </summary>
    private const int journalSaveDataSize = (120 * 1024) * 4;

    private void Awake()
    {
        // Setup singleton
        if (Instance != null && Instance != this)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            Instance = this;
        }

        // Initialize also runs on a duplicate that is being destroyed; it only recomputes the same
        // static path and makes sure the directory exists.
        Initialize();
    }

    void Start()
    {
    }

    void Update()
    {
        if (m_updateDebugSaveValues)
        {
            m_updateDebugSaveValues = false;
            Instance._debugSave = Save;
        }

        if (_wantToSave)
        {
            // The write happens here, so several RequestSave calls in the same frame produce only
            // one write.
            DoSave();
            _wantToSave = false;
        }
    }

    public static void CreateSaveManager()
    {
        // Already have a save manager
        if (Instance)
        {
            return;
        }

        GameObject saveManagerObj = new GameObject();
        DontDestroyOnLoad(saveManagerObj);
        // Adding the component runs Awake, which registers the singleton and prepares the save
        // directory.
        saveManagerObj.AddComponent<SaveManager>();
        saveManagerObj.name = "Save Manager";

        Debug.Log(" *********** Created a SaveManager");
    }

    public static void SetSaveSlot(int Slot)
    {
       m_SaveSlot = Slot;
    }

    public static int CurrentSaveSlot()
    {
        return m_SaveSlot;
    }

    public static void RequestSave(bool HighPriority = false)
    {
        // Requires both the SaveIcon and SaveManager instances to exist, since both are
        // dereferenced directly.
        SaveIcon.Instance.StartSave();
        Instance._wantToSave = true;
    }

    public static void Load()
    {
        Debug.Log(" +++++++++ Save system LOAD SLOT " + m_SaveSlot);

        // Clearing first means a missing file, a failed read or data that is not a SaveData all
        // end in the new-save branch below.
        Save = null;
        // Check if there even is a save slot
        if (FileExists(m_SaveSlot))
        {
            byte[] buffer = LoadFromFileSystem(m_SaveSlot);
            if (buffer != null)
            {
                using (MemoryStream memStream = new MemoryStream(buffer))
                {
                    BinaryFormatter fmt = SerializeUtil.CreateBinaryFormatter();
                    // The as cast yields null if the deserialized object is not a SaveData.
                    Save = fmt.Deserialize(memStream) as SaveData;
                }
            }
            Debug.Log(" +++++++++ Finished LOAD");
        } else
        {
            Debug.Log(" That slot's save data doesn't exist");
        }

        // Create save object
        if (Save == null)
        {
            Debug.Log("Load is NULL, creating new save data ");
            CreateNewSaveGame();
        } else
        {
            Debug.Log("Load successful ");
        }

        // Load stuff
        RefreshManagers();
    }

    public static void CreateNewSaveGame()
    {
        Debug.Log("Creating new save game for slot " + m_SaveSlot);

        // Every section is constructed explicitly, so later code can read any of them straight
        // away.
        Save = new SaveData();
        Save.Options = new SaveOptions();
        Save.Challenges = new SaveChallenges();
        Save.SharedState = new SaveSharedState();
        Save.Stats = new SaveStats();
        Save.Bonus = new SaveBonus();
        Save.IDCard = new SaveIDCard();
        Save.Nicknames = new SaveNicknames();
        Save.Cutscenes = new SaveCutscenes();
        Save.ConceptArt = new SaveConceptArt();
        Save.Achievements = new SaveAchievements();
        Save.Inventory = new SaveInventory();
        Save.HandbookSeen = new SaveHandbookSeen();

        // Create player
        Save.SharedState.Company.RegisterEmployee(Save.SharedState.PlayerEmployee);
        Save.SharedState.Company.OnWeekStart();

        RefreshManagers();
    }

    public static bool FileExists(int Slot)
    {
        string path = GetSaveGamePath(Slot);
        bool success = false;
        success = System.IO.File.Exists(path);

        Debug.Log(" Checking File Exists " + path + " answer is " + success);
        return success;
    }

    public static void DeleteFile(int Slot)
    {
        DeleteFromSwitchFileSystem(Slot);
    }

    /// <summary>
    /// Pushes the loaded values into each manager that currently exists; a manager that is absent
    /// is skipped and does not receive this data.
    /// </summary>
    private static void RefreshManagers()
    {
        if (StatManager.Instance)
        {
            StatManager.Instance.SetAllStats(Save.Stats.m_Stats);
        }

        if (ChallengeManager.Instance)
        {
            ChallengeManager.Instance.SetAllChallenges(Save.Challenges.m_Challenges);
            ChallengeManager.Instance.SetTokenCounter(Save.Challenges.m_TokenCounter);
        }

        if (BonusState.Instance)
        {
            BonusState.Instance.SetAllUnlocks(Save.Bonus.m_Unlocks);
            BonusState.Instance.SetAllLifetimeUnlocks(Save.Bonus.m_lifetimeUnlocks);
            BonusState.Instance.SetAllBonusData(Save.Bonus.m_Data);
        }

        Instance._debugSave = Save;
    }

    // Create an absolute path to a save game file. Note that this should only be
    // called at runtime and not at startup
    static string GetSaveGamePath(int Slot)
    {
        // If Initialize has not run, saveDataPath is null and formats as empty, which gives a bare
        // file name.
        return string.Format(m_SaveGameFile, saveDataPath, Slot);
    }

    static void Initialize()
    {
        Debug.Log("Saving Initialize");

        // The path ends with a slash because the file pattern appends the name directly after it.
        saveDataPath = Application.persistentDataPath + "/saveData/";
        if (!Directory.Exists(saveDataPath))
        {
            Debug.Log("Creating save directory");
            Directory.CreateDirectory(saveDataPath);
        }
    }

    /// <summary>
    /// Save must already exist through Load or CreateNewSaveGame. StatManager, ChallengeManager and
    /// BonusState must all exist too, because their state is copied in before serializing.
    /// </summary>
    static void DoSave()
    {
        // Add current game state data to save game
        Save.Stats.m_Stats = StatManager.Instance.GetAllStats();
        Save.Challenges.m_Challenges = ChallengeManager.Instance.GetAllChallenges();
        Save.Challenges.m_TokenCounter = ChallengeManager.Instance.TokenCounter;
        Save.Bonus.m_Unlocks = BonusState.Instance.GetAllUnlocks();
        Save.Bonus.m_lifetimeUnlocks = BonusState.Instance.GetAllLifetimeUnlocks();
        Save.Bonus.m_Data = BonusState.Instance.GetAllBonusData();

        // Save
        Debug.Log(" +++++++++ Save system SAVE " + m_SaveSlot);
        byte[] buffer;
        using (MemoryStream memStream = new MemoryStream(journalSaveDataSize))
        {
            BinaryFormatter binFormatter = SerializeUtil.CreateBinaryFormatter();
            binFormatter.Serialize(memStream, Save);
            memStream.Close();
            buffer = memStream.GetBuffer();
        }
        SaveToFileSystem(m_SaveSlot, buffer);
    }

    static void SaveToFileSystem(int Slot, byte[] data)
    {
        string filename = GetSaveGamePath(Slot);

        Debug.Log("Saving " + filename);
        // Overwrites any existing file for this slot.
        File.WriteAllBytes(filename, data);
        Debug.Log("Saved " + filename);

        // Turn off show save icon
        SaveIcon.Instance.EndSave();
    }

    static byte[] LoadFromFileSystem(int Slot)
    {
        string filename = GetSaveGamePath(Slot);

        // Returns null when the file is missing, which Load treats the same as having no save.
        if (File.Exists(filename))
        {
            byte[] buffer = File.ReadAllBytes(filename);
            Debug.Log("Loaded " + filename);
            return buffer;
        }
        return null;
    }

    static void DeleteFromSwitchFileSystem(int Slot)
    {
        string filename = GetSaveGamePath(Slot);
        // File.Delete does not throw when the file is missing, provided the directory exists.
        File.Delete(filename);
    }
}
