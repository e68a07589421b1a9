/*
 * Switches an idling enemy to fleeing when its target comes within playerTooCloseRadius or when
 * the idle state timer reaches a random limit. IdleStarts draws that limit between
 * findNewSpotTimerMin and findNewSpotTimerMax, so the enemy moves to a new spot at irregular
 * intervals even when left alone.
 */
using UnityEngine;

public class Idle_KeepAwayTimer : IdleBehaviour
{
    public float playerTooCloseRadius = 200f;
    public float findNewSpotTimerMin = 3.0f;
    public float findNewSpotTimerMax = 6.0f;
    private float findNewSpotTimer;

    protected override void Start()
    {
        base.Start();
    }

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        if (Vector2.Distance(transform.position, _myEnemy.CurrentTarget.transform.position) < playerTooCloseRadius)
        {
            _myEnemy.State = Enemy.EnemyState.ES_fleeing;
        }

        if(_stateTimer >= findNewSpotTimer)
        {
            _myEnemy.State = Enemy.EnemyState.ES_fleeing;
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();
        findNewSpotTimer = UnityEngine.Random.Range(findNewSpotTimerMin, findNewSpotTimerMax);

    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }
}
