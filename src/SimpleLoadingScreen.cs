/*
 * Full-screen fade used around loading. A single persistent instance fades its canvas in over
 * m_FadeTime seconds and runs the caller's callback once fully opaque. After EndFade, it fades
 * back out and resets. Time is unscaled, so fades advance even when the game's time scale is zero.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DG.Tweening;

public class SimpleLoadingScreen : MonoBehaviour
{
	public delegate void OnLoadFadedEvent();

	private enum FadeState
	{
		None,
		In,
		Out
	}

	public static SimpleLoadingScreen Instance;

	public float					m_FadeTime;
	public CanvasGroup				m_CanvasGroup;
	public CanvasGroup				m_LoadingCanvasGroup;
	public Image					m_LoadingIcon;

	[Header("Debug")]
	[SerializeField]
	private OnLoadFadedEvent		m_callBackFunction;
	private float					m_currentFade;
	private FadeState				m_fadeState;
	private bool					m_doneCallback;

	private void Awake()
	{
		// Any later copy is destroyed immediately, leaving the first instance, which persists
		// across scene loads.
		if (Instance && Instance != this)
		{
			DestroyImmediate(gameObject);
			return;
		}

		Instance = this;
	}

	// Start is called before the first frame update
	private void Start()
	{
		DontDestroyOnLoad(gameObject);

		m_CanvasGroup.alpha = 0.0f;
		m_CanvasGroup.blocksRaycasts = false;

		m_LoadingCanvasGroup.alpha = 0.0f;
		m_LoadingCanvasGroup.gameObject.SetActive(false);

		m_currentFade = -1.0f;
		m_fadeState = FadeState.None;
	}

	private void Update()
	{
		if (m_fadeState == FadeState.In)
		{
			m_currentFade += Time.unscaledDeltaTime;
			// The fraction is clamped to 0..1. For example, with m_FadeTime 0.5, 0.25 seconds in
			// gives alpha 0.5.
			m_CanvasGroup.alpha = Mathf.Lerp(0.0f, 1.0f, Mathf.Clamp(m_currentFade / m_FadeTime, 0.0f, 1.0f));

			// m_doneCallback ensures the callback runs only once, even though the In state keeps
			// updating every frame until EndFade.
			if (!m_doneCallback && m_currentFade >= m_FadeTime && m_callBackFunction != null)
			{
				m_doneCallback = true;
				m_callBackFunction();
			}
		}
		else if (m_fadeState == FadeState.Out)
		{
			m_currentFade += Time.unscaledDeltaTime;
			m_CanvasGroup.alpha = Mathf.Lerp(1.0f, 0.0f, Mathf.Clamp(m_currentFade / m_FadeTime, 0.0f, 1.0f));

			if (m_currentFade >= m_FadeTime)
			{
				SwitchOff();
			}
		}
	}

	public void StartFade(OnLoadFadedEvent LoadFadedCallBackFunction, bool ShowLoading = true)
	{
		// Calls during a fade-in are ignored, keeping the first callback. A call during a fade-out
		// restarts the fade-in from alpha zero.
		if (m_fadeState == FadeState.In)
			return;

		Debug.Log(" Starting simple loading screen ");

		m_LoadingCanvasGroup.gameObject.SetActive(true);

		m_callBackFunction = LoadFadedCallBackFunction;
		m_doneCallback = false;

		m_currentFade = 0.0f;
		m_fadeState = FadeState.In;

		if (ShowLoading)
		{
			if (m_LoadingCanvasGroup != null)
				m_LoadingCanvasGroup.alpha = 1.0f;
			else
				Debug.Log("m_LoadingCanvasGroup is null");
		}

		if (m_CanvasGroup != null)
			m_CanvasGroup.blocksRaycasts = true;
		else
			Debug.Log("m_CanvasGroup is null");
	}

	public void EndFade()
	{
		// Only a fade-in can be ended, and the fade-out always starts from full opacity.
		if (m_fadeState != FadeState.In)
			return;

		Debug.Log(" Ending simple loading screen ");

		m_currentFade = 0.0f;
		m_fadeState = FadeState.Out;
	}

	public void ShowIcon(bool show)
	{
		m_LoadingIcon.DOKill();
		m_LoadingIcon.DOFade(show ? 1.0f : 0.0f, 0.5f);
	}

	private void SwitchOff()
	{
		m_fadeState = FadeState.None;
		m_CanvasGroup.alpha = 0.0f;
		m_CanvasGroup.blocksRaycasts = false;

		m_LoadingCanvasGroup.alpha = 0.0f;
		m_LoadingCanvasGroup.gameObject.SetActive(false);
	}
}
