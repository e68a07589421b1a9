/*
 * Runs a one-shot area effect with a circular trigger collider. On Start it can reparent its root
 * under ExplosionManager, resets the collider to _startScale, pushes debris and enemies within
 * _pushRadius, and then tweens the radius to _endScale. When the tween ends, Destroy either
 * removes the object or resets its radius for reuse. Other code asks CanDamageGameObject before
 * hitting a target and reports the hit with DamagedGameObject. TriggerDamage can clear that record
 * and run the whole cycle again.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class Explosion : MonoBehaviour
{
	[Space(5f)]
	[Header("Handles")]
	[Tooltip("The root of this whole explosion")]
	public Transform _rootTransform;
	private CircleCollider2D m_collider;
	[Space(5f)]
	[Header("Damage")]
	public float _damageEnemies = 1f;
	[Tooltip("Can this explosion bypass the dazed state for ghosts?")]
	public bool _canInstantlyKill = true;
	public int _damageScenery;
	public int _damagePlayer;
	[Tooltip("Can this explosion damage the same thing multiple times?")]
	public bool _canRepeatDamage;
	public bool _pushAffectsEnemies;
	[Tooltip("Will be able to cause damage multiple times")]
	public bool _resetDamage;
	[Tooltip("Should we save damaged objects on collision?")]
	public bool calculateDamagedObjectsOnCollision;
	[Space(5f)]
	[Header("Impact")]
	public float _pushRadius = 1f;
	public float _pushForce = 1f;
	public float _enemyPushDistance = 30f;
	[Space(5f)]
	[Header("Scaling")]
	public float _startScale = 1f;
	public float _endScale = 1f;
	public float _scaleTime = 0.1f;
	[Space(5f)]
	[Header("Settings")]
	public bool _setParent = true;
	public bool _knockbackEnemies = true;
	public bool _flashEnemy = true;
	[Tooltip("Can this damage bosses?")]
	public bool _canDamageBoss = true;
	[Tooltip("Should we destroy it at the end?")]
	public bool destroyOnEndScale = true;
	public List<GameObject> _immuneObjects = new List<GameObject>();
	/// <summary>
	/// Objects already hit. It is filled by DamagedGameObject and, when
	/// calculateDamagedObjectsOnCollision is set, by every trigger entry, and CanDamageGameObject
	/// checks it.
	/// </summary>
	private List<GameObject> m_damaged = new List<GameObject>();
	/// <summary>
	/// Reads 0 until ProcessCollisions has fetched the collider, that is, before Start has run.
	/// </summary>
	public float Radius
	{
		get
		{
			if (m_collider)
			{
				return m_collider.radius;
			}
			return 0f;
		}
	}
	/// <summary>
	/// Returns the live list, not a copy, so callers see later additions and the clearing done by
	/// TriggerDamage.
	/// </summary>
	public List<GameObject> ObjectsDamaged
	{
		get
		{
			return m_damaged;
		}
	}
	private void OnTriggerEnter2D(Collider2D col)
	{
		// There is no duplicate check here, so an object that enters twice is listed twice.
		if (calculateDamagedObjectsOnCollision)
		{
			m_damaged.Add(col.gameObject);
		}
	}
	private void Start()
	{
		if (_setParent)
		{
			if (_rootTransform == null)
			{
				_rootTransform = base.transform;
			}
			// Passing true keeps the world position, so the explosion stays where it was spawned.
			// ExplosionManager.DeleteAllExplosions finds explosions through this parenting.
			_rootTransform.SetParent(ExplosionManager.Instance.transform, true);
		}
		// Must run before the tween below, because it fetches the m_collider that the tween getter
		// reads.
		ProcessCollisions();
		if (_scaleTime > 0f)
		{
			// Grows the collider radius linearly from _startScale to _endScale (for example 1 to 3
			// over 0.1 s), then Destroy chooses between removal and reset.
			DOTween.To(() => m_collider.radius, delegate(float radius)
			{
				m_collider.radius = radius;
			}, _endScale, _scaleTime).SetEase(Ease.Linear).OnComplete(Destroy);
		}
		else
		{
			m_collider = GetComponent<CircleCollider2D>();
			m_collider.radius = _endScale;
		}
	}
	public void TriggerDamage()
	{
		// Without _resetDamage this does nothing. With it, the hit list is emptied, the push
		// repeats and the radius tween restarts, so the same targets can be hit again.
		if (_resetDamage)
		{
			m_damaged.Clear();
			ProcessCollisions();
			if (_scaleTime > 0f)
			{
				DOTween.To(() => m_collider.radius, delegate(float radius)
				{
					m_collider.radius = radius;
				}, _endScale, _scaleTime).SetEase(Ease.Linear).OnComplete(Destroy);
			}
			else
			{
				m_collider.radius = _startScale;
			}
		}
	}
	public bool CanDamageGameObject(GameObject go)
	{
		// This is checked first, so with _canRepeatDamage even objects in _immuneObjects are
		// accepted.
		if (_canRepeatDamage)
		{
			return true;
		}
		if (m_damaged.Contains(go))
		{
			return false;
		}
		if (_immuneObjects.Contains(go))
		{
			return false;
		}
		return true;
	}
	public bool IsGameObjectImmune(GameObject go)
	{
		if (_immuneObjects.Contains(go))
		{
			return true;
		}
		return false;
	}
	public void DamagedGameObject(GameObject go)
	{
		// Nothing is recorded when repeats are allowed, because CanDamageGameObject would ignore
		// the list anyway.
		if (!_canRepeatDamage)
		{
			m_damaged.Add(go);
		}
	}
	private void ProcessCollisions()
	{
		m_collider = GetComponent<CircleCollider2D>();
		m_collider.radius = _startScale;
		// A zero or negative force skips all pushing, but the collider radius has already been
		// reset above.
		if (_pushForce <= 0f)
		{
			return;
		}
		Collider2D[] colliders = Physics2D.OverlapCircleAll(base.transform.position, _pushRadius);
		for (int i = 0; i < colliders.Length; i++)
		{
			if (colliders[i].gameObject.layer == 10)
			{
				DebrisBounce debris = colliders[i].GetComponent<DebrisBounce>();
				if (debris)
				{
					// The push points from the explosion centre to the debris and is scaled to
					// _pushForce. Debris exactly at the centre gets a zero vector.
					debris.ForcePush((Vector2)(debris.transform.position - base.transform.position).normalized * _pushForce);
				}
			}
			if (_pushAffectsEnemies && colliders[i].gameObject.layer == 18)
			{
				Enemy enemy = colliders[i].GetComponent<EnemyShotCollision>().Enemy;
				if (enemy)
				{
					enemy.KnockbackFromPoint(base.transform.position, _pushRadius, _enemyPushDistance, 0f, false, false);
				}
			}
		}
	}
	private void Destroy()
	{
		if (!destroyOnEndScale)
		{
			return;
		}
		// Disabling the collider first takes it out of physics immediately, because Object.Destroy
		// only takes effect at the end of the frame. Reusable explosions just snap back to
		// _startScale.
		if (!_resetDamage)
		{
			m_collider.enabled = false;
			Object.Destroy(base.gameObject);
		}
		else
		{
			m_collider.radius = _startScale;
		}
	}
}
