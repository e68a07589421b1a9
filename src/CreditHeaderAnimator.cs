/*
 * Wobbles its transform through four fixed z rotations, 4, -2, 2 and -4 degrees, one step every
 * quarter second.
 */
using UnityEngine;

public class CreditHeaderAnimator : MonoBehaviour
{
    public int m_stage;

    private float m_timer;

    private void Update()
    {
        this.m_timer += Time.deltaTime;
        // The timer is reset to 0 rather than reduced by 0.25, so any overshoot is dropped and
        // steps come slightly slower than four per second at low frame rates.
        if ( m_timer > 0.25f )
        {
            this.m_timer = 0f;
            this.m_stage ++;
            // From stage 3 the step goes to 4 and wraps to 0, which shows 4 degrees; a fresh
            // component starting at 0 shows -2 degrees first.
            if ( m_stage >= 4 )
            {
                this.m_stage = 0;
            }
            switch ( m_stage )
            {
                case 0:
                    {
                        base.transform.localEulerAngles = new Vector3( 0f, 0f, 4f );
                        break;
                    }
                case 1:
                    {
                        base.transform.localEulerAngles = new Vector3( 0f, 0f, -2f );
                        break;
                    }
                case 2:
                    {
                        base.transform.localEulerAngles = new Vector3( 0f, 0f, 2f );
                        break;
                    }
                case 3:
                    {
                        base.transform.localEulerAngles = new Vector3( 0f, 0f, -4f );
                        break;
                    }
            }
        }
    }
}
