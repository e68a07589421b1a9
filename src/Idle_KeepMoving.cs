/*
 * Keeps an idling enemy moving. Each time it reaches its move target, ProcessIdle asks the current
 * room for a new position fleeDistance away from the old target and sets that as the next move
 * target.
 */
using UnityEngine;

public class Idle_KeepMoving : IdleBehaviour
{
    protected override void Start()
    {
        base.Start();
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();
        if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
        {
            _myEnemy.MoveTargetPosition = GameGlobals.Instance.Building.CurrentFloor.CurrentRoom.GetRoomPositionAwayFrom(_myEnemy.MoveTargetPosition, _myEnemy.fleeDistance, true);
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }
}
