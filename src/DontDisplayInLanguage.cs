/*
 * Hides a set of objects while the current language is one of the listed ones and shows them
 * otherwise, checking at Start and then each frame for a language change.
 */
using UnityEngine;

public class DontDisplayInLanguage : MonoBehaviour
{
    public Languages[] m_forbiddenLanguages;
    public GameObject[] m_objectsToTurnOff;

    private Languages m_currentLanguage;

    private void Start()
    {
        UpdateObjectState();
    }
    private void Update()
    {
        // Comparing with the cached language means objects are toggled only when the language
        // changes.
        if (LanguageManager.CurrentLanguage != m_currentLanguage)
        {
            UpdateObjectState();
        }
    }

    void UpdateObjectState()
    {
        m_currentLanguage = LanguageManager.CurrentLanguage;

        bool turnOn = true;
        foreach (var forbidden in m_forbiddenLanguages)
        {
            if (forbidden == m_currentLanguage)
            {
                turnOn = false;
                break;
            }
        }

        foreach (var objectToTurnOff in m_objectsToTurnOff)
        {
            objectToTurnOff.SetActive(turnOn);
        }
    }

}
