/*
 * Writes the current name of one enemy type into this text at Start, then disables itself.
 */
using UnityEngine;
using TMPro;

public class EnemyIntroNamer : MonoBehaviour
{
    public EnemyType m_enemyType;

    void Start()
    {
        GetComponent<TextMeshProUGUI>().text = EnemyManager.Instance.GetEnemyCurrentName(m_enemyType);
        this.enabled = false;
    }
}
