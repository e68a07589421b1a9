/*
 * Serializable save section holding three lists: enemy types, pickup IDs and achievement names.
 * The constructor starts each list empty rather than null, so callers can add to them directly.
 */
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using System;

[Serializable]
public class SaveHandbookSeen
{
    [SerializeField]
    public List<EnemyType> m_enemy;

    [SerializeField]
    public List<PickupID> m_pickup;

    [SerializeField]
    public List<AchievementNames> m_achievement;

    public SaveHandbookSeen()
    {
        m_enemy = new List<EnemyType>();
        m_pickup = new List<PickupID>();
        m_achievement = new List<AchievementNames>();
    }
}
