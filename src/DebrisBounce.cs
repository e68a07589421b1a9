using UnityEngine;

/// <summary>
/// Paper, notes and bits of scenery that fly up, fall back to the floor with a few bounces and
/// slide to a stop. Height is faked: the object is drawn Height units above its floor position.
/// </summary>
public class DebrisBounce : MonoBehaviour
{
	[Tooltip("Units per second per second pulling it back to the floor")]
	public float m_gravity = 600f;

	[Tooltip("Share of the fall speed kept on each bounce")]
	[Range(0f, 1f)]
	public float m_bounciness = 0.4f;

	[Tooltip("Bounces slower than this stop it on the floor")]
	public float m_minBounceSpeed = 30f;

	[Tooltip("How fast sliding on the floor slows down (per second)")]
	public float m_friction = 4f;

	private Vector2 m_floorPosition;
	private Vector2 m_velocity;
	private float m_height;
	private float m_heightVelocity;
	private bool m_airborne;

	/// <summary>
	/// Launch.x moves it along the floor, Launch.y throws it up. The colour tints its sprites.
	/// </summary>
	public void Launch(Vector2 Position, Vector2 Launch, Color Colour)
	{
		m_floorPosition = Position;
		m_velocity = new Vector2(Launch.x, 0f);
		m_height = 0f;
		m_heightVelocity = Launch.y;
		m_airborne = true;

		SpriteRenderer[] sprites = GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < sprites.Length; i++)
		{
			sprites[i].color = AWUtils.SetAlpha(Colour, sprites[i].color.a);
		}

		// The room keeps a capped list and removes the oldest pieces.
		GameGlobals.Instance.CurrentRoom.AddDebris(this);

		transform.position = m_floorPosition;
	}

	/// <summary>
	/// Slides it along the floor, e.g. away from an explosion or a shot.
	/// </summary>
	public void ForcePush(Vector2 Force)
	{
		if (!m_airborne)
		{
			m_floorPosition = transform.position;
		}

		m_velocity += Force;
	}

	private void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		// On the floor, anything else moving it (a vacuum pulling it) is taken as its new spot.
		if (!m_airborne)
		{
			m_floorPosition = transform.position;

			if (m_velocity == Vector2.zero)
			{
				return;
			}
		}

		m_floorPosition += m_velocity * Time.deltaTime;
		m_floorPosition = GameGlobals.Instance.CurrentRoom.ClampToRoom(m_floorPosition);

		if (m_airborne)
		{
			m_heightVelocity -= m_gravity * Time.deltaTime;
			m_height += m_heightVelocity * Time.deltaTime;

			if (m_height <= 0f)
			{
				m_height = 0f;
				m_heightVelocity = -m_heightVelocity * m_bounciness;
				m_velocity *= m_bounciness;

				if (m_heightVelocity < m_minBounceSpeed)
				{
					m_heightVelocity = 0f;
					m_airborne = false;
				}
			}
		}
		else
		{
			m_velocity = Vector2.MoveTowards(m_velocity, Vector2.zero, m_velocity.magnitude * m_friction * Time.deltaTime + 1f);
		}

		transform.position = new Vector3(m_floorPosition.x, m_floorPosition.y + m_height, transform.position.z);
	}
}
