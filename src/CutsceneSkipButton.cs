/*
 * Shows and handles a skip prompt for cutscenes. With a controller, holding UICancel shows the
 * prompt and fills a counter, and skips once the hold reaches m_skipKeyHoldTime. With mouse and
 * keyboard, input only reveals the button. A skip goes to the credits menu, the week-begin menu or
 * CutsceneManager.SetCutsceneFinished, in that order of priority. Button graphics switch to match
 * the current controller type.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Rewired;

public class CutsceneSkipButton : MonoBehaviour
{
    /// <summary>
    /// Seconds of continuous holding needed to skip with a controller.
    /// </summary>
    public float m_skipKeyHoldTime = 2f;
    public Image m_counterImage;
    public Menus.Credits m_creditsCode;
    public Menus.WeekBegin m_weekBeginCode;

    [Space(10), Header("Debug"), SerializeField]
    float m_skipTimer;
    [SerializeField]
    bool m_interactive;
    [SerializeField]
    ControllerType m_oldControllerType;

    Player m_player;
    bool m_doneSetup;
    GameObject m_controllerObject;
    GameObject m_buttonObject;
    Image m_image;
    CanvasGroup m_canvasGroup;
	// Use this for initialization
	void Start ()
    {
        if (!ControlContextManager.Instance)
        {
            ControlContextManager.CreateControlContextManager();
        }
        DoSetup();
        SetInteractive(false);
        CheckControllerType(true);
    }

    private void Update()
    {
        CheckControllerType(false);

        // On the first frame Rewired is ready, the frame only fetches player 0, so input is read
        // from the next frame.
        if (ReInput.isReady && m_player == null)
        {
            if(ReInput.players != null)
            {
                m_player = ReInput.players.GetPlayer(0);
            }
            return;
        }

        if (m_interactive)
        {
            if (!ControlContextManager.Instance.UsingMouseAndKeyboard)
            {
                if (m_player.GetButton("UICancel"))
                {
                    ShowButton();
                    m_skipTimer += Time.deltaTime;
                    if (m_skipTimer >= m_skipKeyHoldTime)
                    {
                        Button_SkipCutscene();
                    }
                }
                else
                {
                    // Letting go resets the hold. With the 2-second default, releasing at 1.5 s
                    // starts the count again from zero.
                    m_skipTimer = 0;
                }
                UpdateGraphic();
            }
            else
            {
                // With mouse and keyboard the hold timer stays at zero, so the skip must come
                // through Button_SkipCutscene directly.
                m_skipTimer = 0;
                if(m_player.GetButton("UICancel") || m_player.GetButton("UILMB"))
                {
                    ShowButton();
                }
            }
        }
    }

    public void Button_SkipCutscene()
    {
        if (!m_interactive)
        {
            return;
        }
        // Acts only once the prompt is fully faded in, so the first press reveals the button and a
        // later one skips. A 2-second hold outlasts the 0.5 s fade-in.
        if(m_canvasGroup.alpha < 1)
        {
            return;
        }
        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayUICancel();
        }
        if (m_creditsCode)
        {
            m_creditsCode.Button_SkipPressed();
        }       
        else if (m_weekBeginCode)
        {
            m_weekBeginCode.OnClickSkipMovie();
        }
        else
        {
            CutsceneManager.Instance.SetCutsceneFinished();
        }
    }

    public void Button_Highlighted()
    {
        if (!m_interactive)
        {
            return;
        }
        if (m_canvasGroup.alpha < 1)
        {
            return;
        }
        if (AudioManager.Instance)
        {
            AudioManager.Instance.PlayUINavigation();
        }
    }

    public void Reset()
    {
        SetInteractive(false);
        m_canvasGroup.alpha = 0;
        m_skipTimer = 0;
    }

    /// <summary>
    /// Enabling only allows input; the prompt stays hidden until ShowButton runs. Disabling kills
    /// any running fade and fades the prompt out over 0.5 s.
    /// </summary>
    public void SetInteractive(bool Interactive)
    {
        m_interactive = Interactive;
        if(!m_interactive)
        {
            m_canvasGroup.DOKill();
            m_canvasGroup.DOFade(0, 0.5f);
        }
    }

    void DoSetup()
    {
        if (m_doneSetup)
        {
            return;
        }

        // Expects child objects named "Controller" and "Button", with an "Image" child under
        // "Controller".
        m_controllerObject = transform.Find("Controller").gameObject;
        m_buttonObject = transform.Find("Button").gameObject;
        m_image = m_controllerObject.transform.Find("Image").GetComponent<Image>();
        m_canvasGroup = GetComponent<CanvasGroup>();
        m_doneSetup = true;
    }

    /// <summary>
    /// Creates the control context if it is missing, and rebuilds the graphics only when forced or
    /// when the controller type has changed since the last rebuild.
    /// </summary>
    void CheckControllerType(bool ForceUpdate)
    {
        if (ControlContextManager.Instance == null)
        {
            ControlContextManager.CreateControlContextManager();
        }
        if (ForceUpdate)
        {
            UpdateButton();
        }
        else if (ControlContextManager.Instance.ControllerType != m_oldControllerType)
        {
            UpdateButton();
        }
    }

    void UpdateButton()
    {
        m_image.sprite = ControlContextManager.Instance.ButtonSet.FindSpriteForInput("B");
        m_buttonObject.SetActive(ControlContextManager.Instance.UsingMouseAndKeyboard);
        m_controllerObject.SetActive(!ControlContextManager.Instance.UsingMouseAndKeyboard);
        m_oldControllerType = ControlContextManager.Instance.ControllerType;
    }

    void ShowButton()
    {
        // Starts the fade only from fully hidden, so repeated calls during the fade do not restart
        // it.
        if (m_canvasGroup.alpha == 0)
        {
            m_canvasGroup.DOFade(1, 0.5f);
        }
    }

    void UpdateGraphic()
    {
        // Fill follows hold progress and scale grows from 1.5 to 2. For example, 1 s of 2 gives
        // fill 0.5 and scale 1.75.
        m_counterImage.fillAmount = Mathf.Clamp(m_skipTimer / m_skipKeyHoldTime, 0, 1f);
        m_counterImage.transform.localScale = Vector3.one * Mathf.Clamp(1.5f + (m_skipTimer / m_skipKeyHoldTime) * 0.5f, 1.5f, 2f);
    }
}
