/*
 * Makes an enemy wander away from spots in its room until its health falls below a set fraction of
 * its starting health. After that it switches for good to darting between random points around the
 * place where it stood at that moment. ProcessIdle drives both phases, and CheckHealth, run on
 * idle start and on every pre-chase call, sets the one-way flag and fixes the buzz centre.
 */
using UnityEngine;

public class Idle_KeepMovingBuzzPlaceIfDamaged : IdleBehaviour
{
    [Range(0.0f,1.0f)]
    public float _percentDamageToStartChase = 0.8f;
    public float _buzzSpeedMultiplier = 1f;
    public float BuzzRadius = 50;

    bool _startedChase = false;

    Vector2 _buzzLocation;

	// Use this for initialization
	protected override void Start()
    {
        base.Start();
	}

    public override void ProcessIdle()
    {
        base.ProcessIdle();

        if(!_startedChase)
        {
            CheckHealth();

            if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
            {
                _myEnemy.MoveTargetPosition = GameGlobals.
                    Instance.
                    Building.
                    CurrentFloor.
                    CurrentRoom.
                    GetRoomPositionAwayFrom(_myEnemy.MoveTargetPosition, _myEnemy.fleeDistance, true);
            }
        }
        else
        {
            _myEnemyAnimationController.AttackMove(true);

            if (_myEnemy.AtPosition(_myEnemy.MoveTargetPosition))
            {
                PickTargetPoint();
            }

            _myEnemy.Speed = _myEnemy.MovementSpeed * _buzzSpeedMultiplier;

            AWDebug.DrawDebugCross(_myEnemy.MoveTargetPosition, Color.cyan, 5);
        }
    }

    public override void IdleStarts()
    {
        base.IdleStarts();

        CheckHealth();
    }

    public override void IdleEnds()
    {
        base.IdleEnds();
    }

    void CheckHealth()
    {
        if (_startedChase == false)
        {
            // Example: 70 health of 100 gives 0.7, which is below the default 0.8, so buzzing
            // starts.
            if ((_myEnemy.Health / _myEnemy.StartHealth) < _percentDamageToStartChase)
            {
                _startedChase = true;

                _buzzLocation = transform.position;

                PickTargetPoint();
            }
        }
    }

    void PickTargetPoint()
    {
        // insideUnitCircle scaled by BuzzRadius gives a point up to BuzzRadius (50 by default)
        // from the buzz centre.
        _myEnemy.MoveTargetPosition = _buzzLocation +  Random.insideUnitCircle * BuzzRadius;
    }
}
