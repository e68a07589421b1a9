/*
 * Pops up a localised banner for a room cleared by extermination or by rescue. It scales and fades
 * in after a one-second delay and plays a sound when the scale-in finishes. It stays for six
 * seconds of unpaused time, then fades out. Menus pause its tweens and timer just as in the random
 * message pop-up. Unlike that pop-up, a request while the banner is on is ignored, and switching
 * off only fades it.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using I2.Loc;

public class RoomClearedHUD : MonoBehaviour
{
	public static RoomClearedHUD Instance;

	public enum ClearType { CT_exterminate, CT_rescue }

	private CanvasGroup m_canvasGroup;
	private TextMeshProUGUI m_textMesh;
    private bool m_on;
    private float m_onTime;

    private bool m_paused;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
		m_canvasGroup = GetComponent<CanvasGroup>();
		m_textMesh = GetComponent<TextMeshProUGUI>();
        
		m_canvasGroup.alpha = 0.0f;
	}

	// Update is called once per frame
	void Update()
	{
        if (GameGlobals.Instance.InAnyMenu())
        {
            if (m_paused == false)
            {
                transform.DOPause();
                m_canvasGroup.DOPause();
            }
            m_paused = true;
            return;
        }
        else
        {
            if (m_paused == true)
            {
                transform.DOPlay();
                m_canvasGroup.DOPlay();
            }
            m_paused = false;
        }
        
		if (m_on == true && m_paused == false)
        {
            m_onTime += Time.deltaTime;
			// Six seconds, counted only while on and not paused.
			if (m_onTime >= 6.0f)
			{
				SwitchOff(false);
			}
        }
	}

    public void SwitchOn(ClearType Type)
    {
        if(m_on == false)
        {
            m_on = true;
                        
            transform.localScale = Vector2.zero;
			switch(Type)
			{
				// Text comes from the localisation term for the chosen type. A type with no case
				// keeps the previous text.
				case ClearType.CT_exterminate: m_textMesh.text = LocalizationManager.GetTranslation("UI_ROOMCLEARED"); break;
				case ClearType.CT_rescue: m_textMesh.text = LocalizationManager.GetTranslation("UI_RESCUED"); break;
			}
			// PlaySting runs when the scale tween completes, about 1.25 seconds after SwitchOn.
			transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutElastic).SetDelay(1.0f).OnComplete(PlaySting);
			m_canvasGroup.DOFade(1.0f, 0.15f).SetEase(Ease.Linear).SetDelay(1.0f);
            m_onTime = 0;
        }
    }

    public void SwitchOff(bool Immediate)
    {
        if(m_on == true)
        {
            m_on = false;

            float time = 1.0f;

            if (Immediate)
            {
                time = 0.0f;
            }

            // Only the canvas fade is set here. A scale-in still running is left to finish, and
            // its completion still plays the sound.
            m_canvasGroup.DOFade(0.0f, time);
        }
    }


	void PlaySting()
	{
		AudioManager.Instance.PlayRoomCleared();
	}
}
