/*
 * While the game plays, ramps each light's intensity up and down between minIntensity and
 * maxIntensity at speed units per second.
 */
using UnityEngine;

public class FlickerLights : MonoBehaviour {
	[Header("Lights")]
	[SerializeField]
	private Light[] lights;

	[SerializeField]
	private float minIntensity;

	[Space]
	[Header("Flicker")]
	[SerializeField]
	private float speed = 10;

	[SerializeField]
	private float maxIntensity = 5;

	/// <summary>
	/// One direction flag is shared by all lights, so a light hitting a bound flips the direction
	/// for the lights after it in the same pass.
	/// </summary>
	private bool m_lowerIntensity;

	#region Unity Functions

	private void Update()
	{
		if(!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		for(int i = 0; i < lights.Length; i++)
		{
			if(lights[i].intensity >= maxIntensity)
			{
				m_lowerIntensity = true;
			}

			if(lights[i].intensity <= minIntensity)
			{
				m_lowerIntensity = false;
			}

			if(lights[i].intensity < maxIntensity && !m_lowerIntensity)
			{
				// Example: speed 10 at 60 fps moves intensity about 0.17 per frame.
				lights[i].intensity += speed * Time.deltaTime;
			}

			if(lights[i].intensity > minIntensity && m_lowerIntensity)
			{
				lights[i].intensity -= speed * Time.deltaTime;
			}
		}
	}

	#endregion
}
