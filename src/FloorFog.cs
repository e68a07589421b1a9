/*
 * Holds the fog particle effect at a fixed floor position while its depth follows the player. It
 * can be switched off fully, or by stopping emission and showing the wind object.
 */
using DG.Tweening;
using UnityEngine;

public class FloorFog : MonoBehaviour
{
	[Space(5f)]
	[Header("Handles")]
	public GameObject WindObject;

	private ParticleSystem _particleSystem;

	private Vector3 _desiredPosition;

	private void Start()
	{
		Setup();
	}

	private void LateUpdate()
	{
		_desiredPosition.z = PlayerControls.Instance.transform.position.z;
		base.transform.position = _desiredPosition;
	}

	public void TurnOff()
	{
		Setup();
		ParticleSystem.EmissionModule emission = _particleSystem.emission;
		emission.enabled = false;
		_particleSystem.Clear();
		base.gameObject.SetActive(false);
	}

	public void ClearRoom()
	{
		Setup();
		WindObject.SetActive(true);
		ParticleSystem.EmissionModule emission = _particleSystem.emission;
		emission.enabled = false;
	}

	private void Setup()
	{
		// Lazy, so TurnOff or ClearRoom work even before Start. The position captured here is the
		// one LateUpdate keeps.
		if (!_particleSystem)
		{
			_particleSystem = GetComponent<ParticleSystem>();
			_desiredPosition = base.transform.position;
			WindObject.SetActive(false);
		}
	}
}
