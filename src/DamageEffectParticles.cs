/*
 * When destroyed, changes the target particle system's start colour and simulation speed, each
 * only if its flag is on.
 */
using UnityEngine;

public class DamageEffectParticles : DamageEffect
{
	[SerializeField]
	private ParticleSystem targetParticles;

	[Header("Color")]
	[SerializeField]
	private bool changeColor;

	[SerializeField]
	private Color damageColor = Color.black;

	[Header("Speed")]
	[SerializeField]
	private bool changeSpeed;

	[SerializeField]
	private float damageSpeed = 1f;

	#region Public Functions
	public override void Destroyed()
	{
		// MainModule is a struct that writes through to the particle system, so setting its
		// properties applies them directly.
		ParticleSystem.MainModule mainModule = targetParticles.main;

		if(changeColor)
		{
			// The gradient is copied out, its single colour replaced, and then assigned back.
			ParticleSystem.MinMaxGradient gradient = mainModule.startColor;
			gradient.color = damageColor;
			mainModule.startColor = gradient;
		}

		if(changeSpeed)
		{
			mainModule.simulationSpeed = damageSpeed;
		}
	}
	#endregion
}
