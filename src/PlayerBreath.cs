/*
 * Emits a breath puff at the character's nose at a fixed interval while the player is in control
 * and the current room is cold. Once control is lost, it stops and clears the particles.
 */
using UnityEngine;

public class PlayerBreath : MonoBehaviour 
{
    [Tooltip( "Where does the breath come from?" )]
    public Transform[]          m_attachBone;
    public ParticleSystem       m_particles;
    public PlayerAnimationController m_playerAnimController;
    public float                m_frequency;

    [Header("Debug")]
    [SerializeField]
    private float m_breathTimer;
    [SerializeField]
    private bool m_on;

    void Update()
    {
        // If we're alive
        if ( PlayerControls.Instance.State == PlayerControls.PlayerState.PS_incontrol )
        {
            // Is it cold outside?
            if ( m_on == false )
            {
                // A heat multiplier below 1 turns breath on; once on, it stays on while in control
                // even if the room warms.
                if ( GameGlobals.Instance.CurrentRoom.HeatMultiplier < 1.0f )
                {
                    m_on            = true;
                    // Starting at a full interval delays the first puff by m_frequency seconds.
                    m_breathTimer   = m_frequency;
                }
            }
            else
            {
                // We are on
                m_breathTimer -= Time.deltaTime;

                if ( m_breathTimer <= 0 )
                {
                    m_breathTimer = m_frequency;

                    // Only side facings (0 right, 1 left) puff, using m_attachBone indexed by
                    // direction; north and south skip the puff but still reset the timer, so the
                    // next puff waits a full interval.
                    if ( m_playerAnimController.direction < 2 )
                    {
                        m_particles.Play();

                        // Attach us to the nose
                        transform.position   = m_attachBone[ m_playerAnimController.direction ].position;
                        transform.rotation   = m_attachBone[ m_playerAnimController.direction ].rotation;

                        // Mirror the effect when facing left
                        if ( m_playerAnimController.direction == 0 )
                            transform.localScale = Vector3.one;
                        else
                            transform.localScale = new Vector3( -1, 1, 1 );
                    }
                }
            }
        }
        else
        {
            // Stopping and clearing remove particles already emitted, not just new ones.
            if ( m_on )
            {
                m_on = false;
                m_particles.Stop();
                m_particles.Clear();
            }
        }

    }
}
