/*
 * Serializable record that pairs an EnemyType with a nickname string, both set by the constructor.
 */
using UnityEngine;

[System.Serializable]
public class EnemyNickname
{
    public EnemyType id;
    public string nickname;

    public EnemyNickname(EnemyType ID, string Nickname)
    {
        id = ID;
        nickname = Nickname;
    }

}
