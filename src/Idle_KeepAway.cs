/*
 * Makes an idling enemy flee as soon as its current target comes within playerTooCloseRadius. The
 * check runs on every ProcessIdle call, and the other overrides only defer to the base class.
 */
using UnityEngine;

public class Idle_KeepAway : IdleBehaviour
{
    public float playerTooCloseRadius = 200f;

    protected override void Start()
    {
        base.Start();
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        if(Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) < playerTooCloseRadius)
        {
            _myEnemy.State = Enemy.EnemyState.ES_fleeing;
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
