/*
 * Each hit sets a CycleSprites cycle time to speedOnHit. While the game plays, Update raises it by
 * decay per second back toward the value read at Start. With canInvertCycle on, a hit also sets
 * the cycle direction from the player's position relative to this object.
 */
using UnityEngine;

public class DamageEffectSpriteCycleSpeed : DamageEffect
{
	[SerializeField]
	private float speedOnHit;

	[SerializeField]
	private float decay;

    public bool canInvertCycle = false;

	private CycleSprites m_cycleSprites;
	private float m_baseSpeed;
	private Vector2 m_objectDirection;

	#region Unity Functions
	protected override void Start()
	{
		m_cycleSprites = GetComponent<CycleSprites>();
		// The baseline is captured once, so later changes to the cycle time are not picked up.
		m_baseSpeed = m_cycleSprites.m_cycleTime;
	}

	protected void Update()
	{
		if(!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		//Slow back down:
		if(m_cycleSprites.m_cycleTime < m_baseSpeed)
		{
			// Example: with base 0.5, hit 0.1 and decay 0.2, recovery takes about two seconds, and
			// the last step can overshoot the base slightly.
			m_cycleSprites.m_cycleTime += decay * Time.deltaTime;
		}
	}
	#endregion

	#region Public Functions
	public override void TakeDamage()
	{
		m_cycleSprites.m_cycleTime = speedOnHit;
        if (canInvertCycle)
        {
            ShouldRevertCycleDirection();
        }
	}


    public bool ShouldRevertCycleDirection()
    {
        // The horizontal offset decides first; the vertical offset counts only when x is exactly
        // zero. A zero offset leaves revertCycle unchanged and returns false.
        m_objectDirection = (this.transform.position - PlayerControls.Instance.transform.position).normalized;

        // right = forward
        if (m_objectDirection.x > 0)
        {
            m_cycleSprites.revertCycle = false;
            return false;
        }
        // left = backward
        else if (m_objectDirection.x < 0)
        {            
            m_cycleSprites.revertCycle = true;
            return true;
        }
        // up = backward
        else if (m_objectDirection.y > 0)
        {
             m_cycleSprites.revertCycle = true;
            return true;
        }
        // down = forward
        else if (m_objectDirection.y < 0)
        {
            m_cycleSprites.revertCycle = false;
            return false;
        }
        return false;
    }
	#endregion
}
