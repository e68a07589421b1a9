/*
 * Recolours three particle systems at Start from two inspector colours by replacing their
 * colour-over-lifetime gradients.
 */
using UnityEngine;

public class GhostKillExplosion : MonoBehaviour
{
	public ParticleSystem _main;

	public ParticleSystem _cloud;

	public ParticleSystem _sparkles;

	public Color m_mainColour;

	public Color m_darkColour;

	private void Start()
	{
		ParticleSystem.ColorOverLifetimeModule colorOverLifetime = _main.colorOverLifetime;
		Gradient gradient = new Gradient();
		gradient.SetKeys(new GradientColorKey[2]
		{
			new GradientColorKey(m_mainColour, 0f),
			new GradientColorKey(m_mainColour, 1f)
		}, new GradientAlphaKey[2]
		{
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(0f, 1f)
		});
		// Writing through the module struct applies the gradient to the particle system itself.
		colorOverLifetime.color = new ParticleSystem.MinMaxGradient(gradient);
		colorOverLifetime = _cloud.colorOverLifetime;
		gradient = new Gradient();
		// The cloud turns from the main colour to the dark colour within the first 29% of each
		// particle's life and stays fully opaque until 90% before fading.
		gradient.SetKeys(new GradientColorKey[2]
		{
			new GradientColorKey(m_mainColour, 0f),
			new GradientColorKey(m_darkColour, 29f / 100f)
		}, new GradientAlphaKey[3]
		{
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(1f, 0.9f),
			new GradientAlphaKey(0f, 1f)
		});
		colorOverLifetime.color = new ParticleSystem.MinMaxGradient(gradient);
		colorOverLifetime = _sparkles.colorOverLifetime;
		gradient = new Gradient();
		// Sparkles start white and end in the main colour while fading out.
		gradient.SetKeys(new GradientColorKey[2]
		{
			new GradientColorKey(Color.white, 0f),
			new GradientColorKey(m_mainColour, 1f)
		}, new GradientAlphaKey[2]
		{
			new GradientAlphaKey(1f, 0f),
			new GradientAlphaKey(0f, 1f)
		});
		colorOverLifetime.color = new ParticleSystem.MinMaxGradient(gradient);
	}

	private void Update()
	{
	}
}
