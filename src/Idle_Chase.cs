/*
 * Makes an enemy follow its current target by sending a point just beyond the target to the nav
 * agent and to the enemy's move target, at most once a second. The point is recomputed only when
 * the target has moved more than 5 units since the last recording. It is shortened or held in
 * place depending on the angle check and MinimumDistance. A separate timer plays an idle sound
 * every 2 to 6 seconds.
 */
using UnityEngine;

public class Idle_Chase : IdleBehaviour
{
  public float MinimumDistance;

  private float m_shoutTimer;
  private Vector2 m_moveTargetPos;
  private float m_updateTimer;
  private Vector2 m_targetRecordedPos;

  protected override void Start()
  {
    base.Start();

    // Create nav agent if needed

    CreateNavAgentIfNeeded();
  }

  public override void ProcessIdle()
  {
    base.ProcessIdle();

    // Update Target if necessary

    if (m_updateTimer <= 0.0f)
    {
      UpdateMoveTargetPos();
      if (m_agent.isActiveAndEnabled && m_agent.isOnNavMesh)
        m_agent.destination = m_moveTargetPos;

      _myEnemy.MoveTargetPosition = m_moveTargetPos;
    }
    else
    {
      m_updateTimer -= Time.deltaTime;
    }

    AWDebug.DrawDebugCross(m_moveTargetPos, Color.cyan, 5.0f);

    m_shoutTimer -= Time.deltaTime;
    // Both timers start at zero, so the first ProcessIdle call both computes a target and plays
    // the sound.
    if (m_shoutTimer <= 0.0f)
    {
      AudioManager.Instance.PlayGhostIdle(_myEnemy);
      m_shoutTimer = Random.Range(2.0f, 6.0f);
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

  private void UpdateMoveTargetPos()
  {
    if (Vector2.Distance(m_targetRecordedPos, _myEnemy.CurrentTarget.transform.position) > 5.0f)
    {
      m_targetRecordedPos = _myEnemy.CurrentTarget.transform.position;
      // Aims 64 units past the target along the line from this enemy.
      m_moveTargetPos = ((Vector2)_myEnemy.CurrentTarget.transform.position - (Vector2)transform.position).normalized * 64 + (Vector2)_myEnemy.CurrentTarget.transform.position;

      // Conditional alterations

      bool checkMinimumDistance = false;
      if (!_myEnemy.IsWithinAcceptableAngleOfTarget())
      {
        checkMinimumDistance = true;
        // When the angle check fails, the enemy covers only a quarter of the horizontal gap and
        // takes the point's Y: from x 100 toward x 500, it aims at x 200.
        m_moveTargetPos = new Vector2(transform.position.x - (transform.position.x - m_moveTargetPos.x) * 0.25f, m_moveTargetPos.y);
      }
      // The MinimumDistance hold applies only when the angle check passed; comparing squared
      // distances avoids a square root.
      if (!checkMinimumDistance && Vector2.SqrMagnitude(_myEnemy.CurrentTarget.transform.position - transform.position) < MinimumDistance * MinimumDistance)
      {
        m_moveTargetPos = transform.position;
      }
      m_moveTargetPos = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_moveTargetPos);

      // Make sure it's on the Nav mesh

      Vector2 closestPositionOnNavMesh;
      if (NavMeshUtils2D.ClosestPositionOnNavMesh(m_moveTargetPos, 100.0f, out closestPositionOnNavMesh))
        m_moveTargetPos = closestPositionOnNavMesh;
    }
    // The timer resets even when the target has not moved enough, so the next check comes one
    // second later.
    m_updateTimer = 1.0f;
  }
}
