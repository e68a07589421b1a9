/*
 * Inspector-editable settings for one kind of enemy projectile. Fire hands the instance to
 * EnemyProjectile by reference, and its fields are read on every move and state change.
 */
using UnityEngine;

[System.Serializable]
public class EnemyProjectileData
{

	/// <summary>
	/// Selects the branch Move takes: a straight line, a sine arc with a shadow, a two-stage chase,
	/// an arc that dies as a grenade, or a rebound on hit.
	/// </summary>
	public enum EnemyProjectileMovement
	{
		EPM_linear,
		EPM_overheadArc,
		EPM_follow,
        EPM_grenade,
        EPM_bounce,
    }

    /// <summary>
    /// Chooses the travel and death animations. EP_Explosive also flashes and shows the explosion,
    /// and EP_Egg lights its Fuse and makes a shockwave on switch-off.
    /// </summary>
    public enum EnemyProjectile
    {
        EP_Default,
        EP_PinkIceCream,
        EP_Egg,
        EP_Explosive
    }

    [Tooltip("What movement type does it use?")]
	public EnemyProjectileMovement _movementType;

	[Tooltip("What projectile prefab does it use?")]
	public EnemyProjectile _projectileType;

    [Tooltip("Which skin to use")]
    public string _skin = "Base";

    [Tooltip("Size of the collision circle")]
    public float _collisionRadius = 7.0f;

    [Tooltip("How fast does it move?")]
    public float _speed = 75.0f;

    [Tooltip("How fast will the projectile follow the player? - only used in EPM_follow")]
    public float _followSpeed = 1.0f;

    /// <summary>
    /// Caps the end position, and the linear and arc flight distance from the start point.
    /// </summary>
    [Tooltip("How far can it go?")]
	public float _range = 800.0f;

    [Tooltip("Travel time - only used in EPM_overheadArc and EPM_Grenade")]
    public float _travelTime = 2.0f;

    [Tooltip("Max vertical height - only used in EPM_overheadArc and EPM_Grenade")]
    public float _verticalHeight = 120.0f;

    [Tooltip("Point in the direction of movement?")]
	public bool _faceDirectionOfMovement = true;

	[Space(5)]
	public EnemyProjectileFireAudio _audioClipOnFire = EnemyProjectileFireAudio.SingleBubble;

    public EnemyProjectileImpactAudio _audioClipOnImpact = EnemyProjectileImpactAudio.Squishy;

    [System.Serializable]
    public struct VariableSpeed
    {
        [Tooltip("Should this vary speed over lifetime?")]
        public bool m_useVariableSpeed;
        public AnimationCurve m_speedCurve;
    }
    public VariableSpeed m_variableSpeed;

    /// <summary>
    /// A limit applies only when both bounds are above 0. The drawn value is also the divisor when
    /// sampling the variable-speed curve.
    /// </summary>
    [Tooltip("How long does it last? (0 or less for infinite time)")]
    public float m_lifetimeMin;
    public float m_lifetimeMax;

    /// <summary>
    /// Offset added to the arc's sine height; an Egg's sprite is set to this height on impact.
    /// </summary>
    public float _verticalHeightEnd;

    [Tooltip("Prefab to spawn on impact")]
    public GameObject _impactPrefab;
}
