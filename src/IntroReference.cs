using UnityEngine;

// This is to quickly access the different characters and their
// intros - to allow us to skip through them in the editor by jumping
// around the indexes.

[System.Serializable]
public class IntroReference 
{
    public EnemyType    type;
    public GameObject   intro;
}
