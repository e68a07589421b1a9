/*
 * Activates one randomly chosen entry of m_objects at start and deactivates the rest; an empty
 * array changes nothing.
 */
using UnityEngine;

public class CutscenePickOne : MonoBehaviour
{
    public GameObject[] m_objects;
    // Use this for initialization
    void Start ()
    {
        if(m_objects.Length == 0)
        {
            return;
        }

        int pick = Random.Range(0, m_objects.Length);

        for (int i = 0; i < m_objects.Length; i++)
        {
            m_objects[i].SetActive(pick == i);
        }
    }
}
