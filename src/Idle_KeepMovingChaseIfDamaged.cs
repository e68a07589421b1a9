/*
 * Makes an enemy wander away from spots in its room until damage drops its health ratio below a
 * threshold, then permanently charges at its current target and overshoots past it. With
 * _tellSwarm set, the first enemy to cross the threshold also starts the chase through StartChase
 * on every other enemy that shares its spawn point. During the chase the move target is recomputed
 * on every call, and the pause check runs last so it overrides the chase point.
 */
using UnityEngine;

public class Idle_KeepMovingChaseIfDamaged : IdleBehaviour
{
    [Range(0.0f,1.0f)]
    public float _percentDamageToStartChase = 0.8f;
    public bool _pauseChaseIfPlayerNotInControl = true;
    public float _chaseSpeedMultiplier = 1f;
    public bool _tellSwarm = false;

    bool _startedChase = false;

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

            // Aims 64 units beyond the target along the line from this enemy: an enemy at (0,0)
            // and a target at (100,0) give (164,0).
            _myEnemy.MoveTargetPosition = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 64f + (Vector2)_myEnemy.CurrentTarget.transform.position;

            if (!_myEnemy.IsWithinAcceptableAngleOfTarget())
            {
                // When out of angle, x moves only a quarter of the way toward that point while y
                // is kept, so x 0 heading for 164 becomes 41.
                _myEnemy.MoveTargetPosition = new Vector2(transform.position.x - ((transform.position.x - _myEnemy.MoveTargetPosition.x) * 0.25f), _myEnemy.MoveTargetPosition.y);
            }

            _myEnemy.Speed = _myEnemy.MovementSpeed * _chaseSpeedMultiplier;

            if (_pauseChaseIfPlayerNotInControl && PlayerControls.Instance.State != PlayerControls.PlayerState.PS_incontrol)
            {
                // Holding the current position keeps the enemy still while the player lacks
                // control.
                _myEnemy.MoveTargetPosition = transform.position;
            }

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

    public void StartChase()
    {
        _startedChase = true;
        // The damaged enemy sets its own flag in CheckHealth without calling this, so the sound
        // plays here only for its swarm-mates.
        AudioManager.Instance.PlayGhostAttack(_myEnemy);
    }

    void CheckHealth()
    {
        if (_startedChase == false)
        {
            if ((_myEnemy.Health / _myEnemy.StartHealth) < _percentDamageToStartChase)
            {
                _startedChase = true;

                if (_tellSwarm)
                {
                    Enemy[] enemies = EnemyManager.Instance.GetComponentsInChildren<Enemy>();

                    foreach(Enemy enemy in enemies)
                    {
                        if(enemy != _myEnemy)
                        {
                            // Only enemies from the same spawn point join, each reached through
                            // its own Idle_KeepMovingChaseIfDamaged component.
                            if(enemy.SpawnPoint == _myEnemy.SpawnPoint)
                            {
                                enemy.GetComponent<Idle_KeepMovingChaseIfDamaged>().StartChase();
                            }
                        }
                    }
                }
            }
        }
    }
}
