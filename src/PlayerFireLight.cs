/*
 * Flashes a Light: SwitchOn sets the intensity to 8 and tweens it to 0 over TurnOffTime with an
 * exponential ease-in, then forces it to 0.
 */
using DG.Tweening;
using UnityEngine;

public class PlayerFireLight : MonoBehaviour
{
	private void Start()
	{
		this._light = base.GetComponent<Light>();
		this.SFLight.SetActive(false);
		this.SwitchOff();
	}

	private void Update()
	{
	}

	public void SwitchOn()
	{
		this._light.intensity = 8f;
		// Killing running tweens first makes repeated calls restart the fade from full instead of
		// stacking.
		this._light.DOKill(false);
		this._light.DOIntensity(0f, this.TurnOffTime).SetEase(Ease.InExpo).OnComplete(new TweenCallback(this.SwitchOff));
	}

	private void SwitchOff()
	{
		this._light.intensity = 0f;
	}

	[Space(5f)]
	[Header("Handles")]
	public GameObject SFLight;

	private Light _light;

	[Space(5f)]
	[Header("Values")]
	public float TurnOffTime = 0.5f;
}
