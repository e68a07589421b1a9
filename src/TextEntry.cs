using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class TextEntry : MonoBehaviour {
    private TMP_InputField m_input;
    private string m_saveDataPath;
    const string m_mountName = "emailText";

    // Start is called before the first frame update
    void Start() {
        // Only looks up the input field when none is already held.
        if(!m_input) {
            m_input = GetComponent<TMP_InputField>();
        }
        // Each entry lands in persistentDataPath/emailText/, created here once so the append in
        // SaveEmailAddress does not fail on a missing folder.
        m_saveDataPath = Application.persistentDataPath + "/" + m_mountName + "/";
        if(!Directory.Exists(m_saveDataPath)) {
            Debug.Log("Creating email file directory");
            Directory.CreateDirectory(m_saveDataPath);
        }
    }

    // Update is called once per frame
    void Update() {
        //keep the input box selected at all times when the popup is open
        if(EventSystem.current.currentSelectedGameObject != gameObject) {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    /// <summary>
    /// Null, empty and a single space are ignored and leave the popup open; other whitespace is
    /// still written.
    /// </summary>
    public void SaveEmailAddress(string Address) {
        if(Address == null) { return; }
        if(Address == string.Empty) { return; }
        if(Address == " ") { return; }

        string fullFileName = m_saveDataPath + "emails.txt";

        // Opened with append set, so earlier addresses are kept and the file is created on first
        // use, one address per line.
        StreamWriter writer = new StreamWriter(fullFileName, true);
        writer.WriteLine(Address);
        writer.Close();

        Debug.Log("written " + fullFileName + " - " + Address);

        //Now close the popup
        Menus.JobResults.Instance.OnClickCancel();
    }
}
