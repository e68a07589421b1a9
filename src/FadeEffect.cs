/*
 * Loops a sprite's alpha between minAlpha and maxAlpha using DOTween fades of random length, with
 * an optional random delay before each fade-in. Start makes the sprite transparent. Update starts
 * the loop once after the initial wait, and it pauses or resumes the tweens as play stops and
 * starts.
 */
using DG.Tweening;
using UnityEngine;

public class FadeEffect : MonoBehaviour
{
	[SerializeField]
	private ScalingValue speed;

	[SerializeField]
	private float maxAlpha = 1f;

	[SerializeField]
	private float minAlpha;

	[SerializeField]
	private bool waitBetweenFades;

	[SerializeField]
	private ScalingValue waitAmount;

	private SpriteRenderer m_SpriteRenderer;
	private bool m_Once;
	private float m_waitTime = 1f;

	[SerializeField]
	private bool m_paused;

	#region Unity Functions

	private void Start()
	{
		// Integer Random.Range(0, 1) returns 0, so the loop begins on the first playing frame.
		m_waitTime = Random.Range(0, 1);
		m_SpriteRenderer = GetComponent<SpriteRenderer>();
		m_SpriteRenderer.color = AWUtils.SetAlpha(m_SpriteRenderer.color, 0f);
	}

	private void Update()
	{
		if(!GameGlobals.Instance.IsPlaying())
		{
			PauseTween(true);
			return;
		}

		PauseTween(false);

		if(!m_Once)
		{
			m_waitTime -= Time.deltaTime;

			if(m_waitTime <= 0f)
			{
				m_Once = true;
				FadeIn();
			}
		}
	}

	private void OnDisable()
	{
		PauseTween(true);
	}

	#endregion

	#region Private Functions

	private void FadeIn()
	{
		// Killing first keeps only one fade running whenever the loop restarts.
		m_SpriteRenderer.DOKill();

		if(waitBetweenFades)
		{
			m_SpriteRenderer.DOFade(maxAlpha, Random.Range(speed.minValue, speed.maxValue)).SetDelay(Random.Range(waitAmount.minValue, waitAmount.maxValue)).OnComplete(FadeOut);
		}
		else
		{
			m_SpriteRenderer.DOFade(maxAlpha, Random.Range(speed.minValue, speed.maxValue)).OnComplete(FadeOut);
		}
	}

	private void FadeOut()
	{
		m_SpriteRenderer.DOKill();
		m_SpriteRenderer.DOFade(minAlpha, Random.Range(speed.minValue, speed.maxValue)).OnComplete(FadeIn);
	}

	private void PauseTween(bool pause = true)
	{
		// This guard lets Update call every frame while doing work only on a change of state.
		if(m_paused == pause)
		{
			return;
		}

		m_paused = pause;

		if(m_paused)
		{
			m_SpriteRenderer.DOPause();
		}
		else
		{
			m_SpriteRenderer.DOPlay();
			// Resuming restarts the loop with a fade-out that replaces the tween that was playing.
			FadeOut();
		}
	}

	#endregion
}
