/*
 * Serializable record of one challenge: its type, identifiers, start and target values, current
 * progress, an optional environment restriction and its reward. The constructor copies the
 * arguments, zeroes progress, clears the completed flag, sets nextProgressMarker to 1 and logs the
 * main fields.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

[Serializable]
public struct Challenge
{
    public ChallengeType type;
    public String id;
    public String subId;
    public float startValue;
    public float progress;
    public float target;
    public bool inEnvironment;
    public JobEnvironment environment;
    public int rewardValue;
    public ChallengeReward rewardType;
    public bool flaggedAsCompleted;
    public float nextProgressMarker;

    public Challenge(ChallengeType Type, String ID, String SubId, float StartValue, float Target, bool InEnvironment, JobEnvironment Environment, int RewardValue, ChallengeReward RewardType)
    {
        type = Type;
        id = ID;
        subId = SubId;
        startValue = StartValue;
        target = Target;
        inEnvironment = InEnvironment;
        environment = Environment;
        rewardValue = RewardValue;
        rewardType = RewardType;
        progress = 0;
        flaggedAsCompleted = false;
        nextProgressMarker = 1;
        Debug.Log(" Challenge created: " + type +" "+ id +" "+ subId +" "+ startValue +" "+ target +" "+inEnvironment+" "+environment);
    }
}
