/*
 * Controls the resolution picker. Start hides it, stretches it to fill its parent and deactivates
 * it. SwitchOn reactivates it, rebuilds the list, fades it in and remembers a callback. UI_Close
 * plays the cancel sound, switches the screen off and then runs that callback. While the screen is
 * interactive under a controller, Update reselects the top entry whenever nothing is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using DG.Tweening;

public class OptionsResolutionScreen : MonoBehaviour
{
	public delegate void OnFinishedEvent();

	public ControlContextButtonBar		m_controlBar;
	public GameObject					m_resolutionOptionPrefab;
	public Transform					m_resolutionListHolder;

	private CanvasGroup					m_canvasGroup;
	private OnFinishedEvent				m_onComplete;
	private GameObject					m_topOption;

	// Start is called before the first frame update
	private void Start()
    {
		m_canvasGroup = GetComponent<CanvasGroup>();

		m_canvasGroup.alpha = 0.0f;
		m_canvasGroup.blocksRaycasts = false;
		m_canvasGroup.interactable = false;

		RectTransform rectTransform = m_canvasGroup.GetComponent<RectTransform>();
		rectTransform.offsetMin = Vector2.zero;
		rectTransform.offsetMax = Vector2.zero;
		rectTransform.localScale = Vector3.one;

		gameObject.SetActive(false);
	}

	private void Update()
	{
		if (m_canvasGroup.interactable && !ControlContextManager.Instance.UsingMouseAndKeyboard)
		{
			if (EventSystem.current.currentSelectedGameObject == null)
				EventSystem.current.SetSelectedGameObject(m_topOption);
		}
	}

	public void SwitchOn(OnFinishedEvent OnComplete)
	{
		gameObject.SetActive(true);

		m_onComplete = OnComplete;
		// Old entries are removed before rebuilding so repeated openings do not stack duplicate
		// lists.
		DestroyOldData();
		BuildResolutionList();

		// Any running fade is killed first, so a fade-out still in progress cannot override this
		// fade-in.
		m_canvasGroup.DOKill();
		m_canvasGroup.DOFade(1.0f, 0.5f);
		m_canvasGroup.blocksRaycasts = true;
		m_canvasGroup.interactable = true;

		m_controlBar.SetInteractive(true);

		if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
			EventSystem.current.SetSelectedGameObject(m_topOption);
	}

	public void SwitchOff()
	{
		m_canvasGroup.DOKill();
		m_canvasGroup.DOFade(0.0f, 0.5f);
		m_canvasGroup.blocksRaycasts = false;
		m_canvasGroup.interactable = false;

		m_controlBar.SetInteractive(false);

		gameObject.SetActive(false);
	}

	public void UI_ResolutionSelected()
	{
		// Input is ignored unless SwitchOn has made the screen interactable.
		if (!m_canvasGroup.interactable) return;

		AudioManager.Instance.PlayUISelect();
	}

	public void UI_Close()
	{
		if (!m_canvasGroup.interactable) return;

		AudioManager.Instance.PlayUICancel();

		SwitchOff();
		m_onComplete();
	}

	private bool DestroyOldData()
	{
		OptionsResolutionItem[] items = m_resolutionListHolder.GetComponentsInChildren<OptionsResolutionItem>();

		if (items.Length > 0)
		{
			foreach (OptionsResolutionItem item in items)
			{
				Destroy(item.gameObject);
			}

			return true;
        }

		return false;
    }

	private void BuildResolutionList()
	{
		// Order them highest to lowest and add them
		Resolution[] resolutionList = Screen.resolutions;
		GameObject go = null;
		Resolution res;
		m_topOption = null;

		// Walks Screen.resolutions from last to first and adds two entries per resolution,
		// fullscreen then windowed. Three resolutions give six entries, and the fullscreen entry
		// for the last resolution becomes the top option.
		for (int i = resolutionList.Length - 1; i >= 0; i--)
		{
			res = resolutionList[i];
			go = Instantiate(m_resolutionOptionPrefab, m_resolutionListHolder);
			go.GetComponent<OptionsResolutionItem>().SetValues(res, true);
			if (m_topOption == null)
				m_topOption = go;

			go = Instantiate(m_resolutionOptionPrefab, m_resolutionListHolder);
			go.GetComponent<OptionsResolutionItem>().SetValues(res, false);
		}
	}
}
