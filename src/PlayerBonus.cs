/*
 * Serializable record for one bonus entry, edited in the inspector and listed by
 * PlayerBonusTreeDef. It holds identity, category, availability flags, a use limit, the IDs of
 * bonuses that block it, and one BonusLocks entry per level giving the player level and
 * prerequisite bonuses that level needs.
 */
using UnityEngine;

[System.Serializable]
public class PlayerBonus
{
    [Tooltip( "Our internal id. Used to uniquely identify the bonus when applying it." )]
    public BonusID        ID;
    [Tooltip( "What category does this fit in to?" )]
    public BonusCategory  Category; 
    [Tooltip( "Enabled? Useful to debug individual bonuses." )]
    public bool           Enabled;
    [Tooltip( "Should this be excluded from a Show Build" )]
    public bool           NotInShowBuild;
    [Tooltip( "Is this a negative 'bonus'?" )]
    public bool           Negative;
    [Tooltip( "Can this perk only appear if there are enemies in the room?" )]
    public bool           MustHaveEnemies;
    [Tooltip( "Number of times we can have this bonus. Limit of zero means infinity" )]
    public int            UseLimit;
    [Tooltip( "Any perks that block this one (if the player has the other one, this one won't be available" )]
    public BonusID[]      BlockedBy;
    [Tooltip( "Requirements for each level" )]
    public BonusLocks[]   Locks;  

}
