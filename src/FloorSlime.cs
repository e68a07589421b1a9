/*
 * A slime puddle that grows in with its light, lives for a random time, then shrinks out, destroys
 * itself and removes itself from FloorSlimeManager's list. It ends early if the enemy it was bound
 * to is destroyed.
 */
using DG.Tweening;
using UnityEngine;

public class FloorSlime : MonoBehaviour
{
	[Header("Handles")]
	public Light m_light;

	[Header("Debug")]
	[SerializeField]
	private bool _hasEnemy;

	[SerializeField]
	private Enemy _myEnemy;

	private CircleCollider2D _collider;

	private float _lifetime;

	[Header("Values")]
	public float _lifetimeMin = 5f;

	public float _lifetimeMax = 8f;

	public float m_maxLightIntensity = 4f;

	private void Start()
	{
		_collider = GetComponent<CircleCollider2D>();
		Switch(true);
	}

	private void Update()
	{
		if (!GameGlobals.Instance.IsPlaying())
		{
			return;
		}
		// Only a live slime counts down; a disabled collider means the shrink is already under
		// way.
		if (_collider.enabled)
		{
			_lifetime -= Time.deltaTime;
			if (_lifetime <= 0f)
			{
				Switch(false);
			}
			else if (_hasEnemy && _myEnemy == null)
			{
				Switch(false);
			}
		}
	}

	public void Switch(bool TurnOn)
	{
		if (TurnOn)
		{
			_collider.enabled = true;
			_lifetime = Random.Range(_lifetimeMin, _lifetimeMax);
			base.transform.localScale = new Vector3(0f, 0f, 1f);
			// Each slime's final size varies between 0.8 and 1.2 of normal, reached over half a
			// second.
			base.transform.DOScale(Vector3.one * Random.Range(0.8f, 1.2f), 0.5f);
			m_light.intensity = 0f;
			m_light.DOIntensity(m_maxLightIntensity, 0.5f);
			return;
		}
		_collider.enabled = false;
		m_light.DOIntensity(0f, 0.5f);
		base.transform.DOScale(new Vector3(0f, 0f, 1f), 0.5f).OnComplete(Finished);
	}

	public void SetEnemy(Enemy enemy)
	{
		_myEnemy = enemy;
		_hasEnemy = true;
	}

	private void Finished()
	{
		Object.Destroy(base.gameObject);
		FloorSlimeManager.Instance.RemoveSlime(this);
	}
}
