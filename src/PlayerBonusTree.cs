/*
 * Holds the inspector-edited list of PlayerBonus entries and the per-level BonusLocks type they
 * use.
 */
using UnityEngine;

[System.Serializable]
public class BonusLocks
{
    [Tooltip( "What promotion level does the player need to reach?" )]
    public int              PlayerLevel;
    [Tooltip( "What pre-requisite bonuses" )]
    public BonusID[]             PreRequisites;
}

public class PlayerBonusTreeDef : MonoBehaviour
{
    [ArrayElementTitle("ID")]
    public PlayerBonus[] PlayerBonusTree;

    public int    Length { get { return( PlayerBonusTree.Length ); } }
    
    /// <summary>
    /// Indexes the array directly, so an out-of-range index throws.
    /// </summary>
    public PlayerBonus Bonus( int index )
    {
        return PlayerBonusTree[ index ];
    }
}
