/*
 * Makes an enemy wander away from spots in its room until its health ratio falls below a
 * threshold, then spiral in on its current target. CheckHealth seeds the spiral once with a
 * starting angle on the enemy's side of the target, a 150-unit radius, a base speed and the
 * target's position. Each later ProcessIdle call places the move target on the circle around the
 * target, advances the angle, shrinks the radius and compounds the speed. It then shifts the enemy
 * by however far the target moved since the last call.
 */
using UnityEngine;

public class Idle_keepMovingCircleIfDamaged : IdleBehaviour
{
    [Range(0.0f,1.0f)]
    public float _percentDamageToStartChase = 0.8f;
    public bool _pauseChaseIfPlayerNotInControl = true;
    public float _chaseSpeedMultiplier = 1f;
    public float _rotateSpeed = 1f;
    public float _radiusCloseInSpeed = 1f;
    public float _speedIncrease = 1f;

    bool _startedChase = false;

    float _rotateAngle;
    float _rotateRadius;
    float _moveSpeed;
    Vector2 _currentTargetPosLastFrame;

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

            // The angle is held in degrees and converted to radians, so the point lies
            // _rotateRadius from the target at that angle.
            Vector2 ret = new Vector2(Mathf.Cos(_rotateAngle * Mathf.PI / 180f) * _rotateRadius, Mathf.Sin(_rotateAngle * Mathf.PI / 180f) * _rotateRadius);

            ret += (Vector2)_myEnemy.CurrentTarget.transform.position;

            _myEnemy.MoveTargetPosition = ret;
            AWDebug.DrawDebugCross(ret, Color.red, 5);
            
            // The angle grows by _rotateSpeed degrees per second and wraps back after passing 360.
            _rotateAngle = _rotateAngle + (_rotateSpeed * Time.deltaTime);
            if (_rotateAngle > 360f)
            {
                _rotateAngle = _rotateAngle - 360f;
            }
            _rotateRadius = _rotateRadius - (_radiusCloseInSpeed * Time.deltaTime);
            // Speed compounds per frame: with _speedIncrease 1 and a 0.02 s frame it is multiplied
            // by 1.02.
            _moveSpeed = _moveSpeed * (1 + (_speedIncrease * Time.deltaTime));
            _myEnemy.Speed = _moveSpeed;

            if (_pauseChaseIfPlayerNotInControl && PlayerControls.Instance.State != PlayerControls.PlayerState.PS_incontrol)
            {
                _myEnemy.MoveTargetPosition = transform.position;
            }

            // Carries the enemy along with the target's motion since the last call, even while
            // paused above, so the orbit follows a moving target.
            transform.position = transform.position + _myEnemy.CurrentTarget.transform.position - (Vector3)_currentTargetPosLastFrame;

            // This must come after the shift so that the next call measures only new target
            // motion.
            _currentTargetPosLastFrame = _myEnemy.CurrentTarget.transform.position;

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
            if ((_myEnemy.Health / _myEnemy.StartHealth) < _percentDamageToStartChase)
            {
                _startedChase = true;

                // Picks the quadrant facing the enemy: a target left of and below the enemy gives
                // 45 degrees, an offset toward the upper right of the target.
                if (_myEnemy.CurrentTarget.transform.position.x < transform.position.x)
                {
                    if (_myEnemy.CurrentTarget.transform.position.y < transform.position.y)
                    {
                        _rotateAngle = 45;
                    }
                    else
                    {
                        _rotateAngle = 315;
                    }
                }
                else
                {
                    if (_myEnemy.CurrentTarget.transform.position.y < transform.position.y)
                    {
                        _rotateAngle = 135;
                    }
                    else
                    {
                        _rotateAngle = 225;
                    }
                }

                _rotateRadius = 150f;

                _moveSpeed = _myEnemy.MovementSpeed * _chaseSpeedMultiplier;

                _currentTargetPosLastFrame = _myEnemy.CurrentTarget.transform.position;
            }
        }
    }
}
