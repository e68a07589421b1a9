using UnityEngine;
using Rewired;

// I can forsee two distinct types of player spawning in this game.
// Dohertys and Ghosts... no wait theere are three. Two types of ghost.
// Anyway, this is our base class which handles various things shared
// between all the types of player.

public class PlayerBase : MonoBehaviour 
{
    [Space(10)]
    [Header( "PlayerBase" )]
    // Setup in inspector
    [Tooltip( "Which rewired player am I?" )]
    public int m_playerIndex;

    [Tooltip( "Am I a ghost?" )]
    public bool m_isAGhost = false;

    [Tooltip( "Permanent invincibility?" )]
    public bool godModeOn = false;

    public float                    m_moveSpeed;

    // Protected

    protected PlayerHitbox          m_hitbox;
    protected PlayerAnimationController  m_playerAnimationController;

    // Local

    protected float                 m_invincibleTimer;
    protected Vector2               m_moveOffset;

    protected Vector2               m_destinationPoint;
    protected float                 m_destinationAngle;

    protected Vector2               m_lastFrameMove;

    [SerializeField]
    protected float                 m_aimAngle = 90;

    protected Camera                m_camera;

    public bool      Invincible { get; protected set; }

    public PlayerAnimationController AnimationController
    {
        get { return m_playerAnimationController; }
    }


    // Used just now when we get passed over by a Ghast. 
    public virtual bool TakeHit( GameObject go, bool HurtPlayer, int LivesToLose, bool CanKill )
    {
        // Base version reports a death; subclasses override it.
        return( true ); // died
    }

    public virtual void InAHole( GameObject go )
    {
    }

    public virtual void EnteringDoor( GameObject go )
    {
    }

    public virtual void EnteringElevator( GameObject go )
    {
    }

    public virtual void OnTouchPickup( GameObject go )
    {
    }

    /// <summary>
    /// -999 means no destination angle; ClearDestinationPoint uses the same value.
    /// </summary>
    public virtual void SetDestinationPointAndAngle( Vector2 point, float angle = -999 )
    {
        m_destinationPoint = point;
        m_destinationAngle = angle;
    }
    public virtual void ClearDestinationPoint( bool andAngle )
    {
        m_destinationPoint = transform.position;
        if ( andAngle )
        {
            m_destinationAngle = -999f;
        }
    }

    /// <summary>
    /// Returns true once within sqrt(20), about 4.47 units, of the destination. Each axis moves at
    /// most m_moveSpeed per call and never past the target. Because the axes are capped separately,
    /// diagonal moves are faster than straight ones.
    /// </summary>
    protected bool MoveToDestinationPoint( bool UpdateAnims = true )
    {
        float speed = m_moveSpeed;

        Vector2 distance = new Vector2( m_destinationPoint.x - transform.position.x, m_destinationPoint.y - transform.position.y );

        float signX = Mathf.Sign( distance.x );
        float signY = Mathf.Sign( distance.y );

        float distanceSqr = distance.x * distance.x + distance.y * distance.y;

        // Stop when we get close enough-ish
        if (distanceSqr < 20.0f)
        {
            return( true );
        }

        // Within limits
        m_moveOffset.x = signX * Mathf.Min( Mathf.Abs( signX * speed ), Mathf.Abs( distance.x ));
        m_moveOffset.y = signY * Mathf.Min( Mathf.Abs( signY * speed ), Mathf.Abs( distance.y ));

        if ( UpdateAnims )
        {
            distance        = distance.normalized;
            
            // Atan2(x, y) measures from north, giving the convention Aim expects.
            m_aimAngle = Mathf.Atan2( distance.x, distance.y ) * Mathf.Rad2Deg;

            m_playerAnimationController.Aim( m_aimAngle );

            if ( m_moveOffset.sqrMagnitude != 0 )
                m_playerAnimationController.Walk( m_moveOffset );
            else
                m_playerAnimationController.Idle();
        }

        return( false );
    }



}
