// Stand-in for the 2D navigation plug-in (global namespace): not the real plug-in; just what the game code calls.
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// No mesh is baked here, so every point is walkable: an agent with a destination moves its
/// transform straight toward it at its speed each Update and stops within stoppingDistance.
/// </summary>
public class NavMeshAgent2D : MonoBehaviour
{
	public float speed = 3.5f;
	public float acceleration = 8f;
	public float angularSpeed = 120f;
	public float stoppingDistance;
	public bool autoBraking = true;
	public bool autoRepath = true;
	public float radius = 0.5f;
	public ObstacleAvoidanceType quality;
	public int priority = 50;
	public float slowedModifier = 1f;
	public bool isStopped;

	private Vector2 m_destination;
	private bool m_hasPath;

	public Vector2 velocity { get; private set; }

	// Nothing on a mesh-less floor can block the way.
	public bool isStuck
	{
		get { return false; }
	}

	public bool isActualAgentEnabled
	{
		get { return isActiveAndEnabled; }
	}

	public bool isOnNavMesh
	{
		get { return isActiveAndEnabled; }
	}

	/// <summary>
	/// With no path the agent's own position, as the engine's agent answers.
	/// </summary>
	public Vector2 destination
	{
		get { return m_hasPath ? m_destination : (Vector2)transform.position; }
		set
		{
			m_destination = value;
			m_hasPath = true;
		}
	}

	/// <summary>
	/// The transform is the agent's only position; a hand move restarts its motion from there.
	/// </summary>
	public void ResetPosition()
	{
		velocity = Vector2.zero;
	}

	private void OnDisable()
	{
		m_hasPath = false;
		velocity = Vector2.zero;
	}

	private void Update()
	{
		velocity = Vector2.zero;
		if (!m_hasPath || isStopped || Time.deltaTime <= 0f)
		{
			return;
		}

		Vector3 pos = transform.position;
		Vector2 toTarget = m_destination - (Vector2)pos;
		float left = toTarget.magnitude - stoppingDistance;
		if (left <= 0f)
		{
			m_hasPath = false;
			return;
		}

		float step = Mathf.Min(speed * slowedModifier * Time.deltaTime, left);
		if (step <= 0f)
		{
			return;
		}
		Vector2 move = toTarget / toTarget.magnitude * step;
		transform.position = new Vector3(pos.x + move.x, pos.y + move.y, pos.z);
		velocity = move / Time.deltaTime;
	}
}
