/*
 * Shows the credit pages one after another, then closes. Start collects every CreditsPage child,
 * including inactive ones, and initialises each. SetupNextPage shows the next page, hides the
 * previous one and sets how long the new one stays up. Update switches pages when the timer runs
 * out. Running out of pages or pressing skip calls Close, which fades out over 2s and changes to
 * the JobSelect scene. Close's first call sets m_closing, which makes any later call return at
 * once and stops Update's page timing.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

using Manager;

namespace Menus
{
    public class Credits : GameSceneBase
    {
        public float            m_defaultDisplayTime;

        public CutsceneSkipButton m_skipButton;

        [Space(5), Header("Debug")]
        [SerializeField]
        private CreditsPage[]   m_pages;
        private int             m_currentPage;
        private float           m_timer;
        [SerializeField]
        private float           m_currentPageDisplayTime;
        private bool            m_closing;
        private CanvasGroup     m_canvasGroup;

        #region MONOBEHAVIOUR_METHODS

        private void Start()
        {
            if (AudioManager.Instance)
            {
                AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_TitleScreen);
            }
            // Starting at -1 means the first SetupNextPage call shows page 0.
            m_currentPage = -1;

            m_pages = this.GetComponentsInChildren<CreditsPage>(true);

            foreach (CreditsPage page in m_pages)
            {
                page.Initialise();
            }

            m_canvasGroup = GetComponent<CanvasGroup>();

            SetupNextPage();

            m_canvasGroup.DOFade(1f, 0.5f);
        }

        // UPDATE - Timing on the credits.
        private void Update()
        {
            if (m_closing)
            {
                return;
            }

            // If a page's own time and the default time are both 0 or less, the timer never runs
            // and that page stays until skip is pressed.
            if (m_currentPageDisplayTime > 0f)
            {
                m_timer += Time.deltaTime;

                if (m_timer > m_currentPageDisplayTime)
                {
                    SetupNextPage();
                }
            }
        }

        #endregion

        // BUTTON_ - Skip the lot!
        public void Button_SkipPressed()
        {
            Close();
        }

        // SETUPNEXTPAGE - Sets up the next page, deals with timing and page changing.
        private void SetupNextPage()
        {
            m_timer = 0f;
            m_currentPage++;

            // After the last page, Close runs instead. With 3 pages, the fourth call reaches index
            // 3, which is not less than 3.
            if (m_currentPage >= m_pages.Length)
            {
                Close();
            }
            else
            {
                // The skip button is enabled only once the second page is shown.
                if (m_currentPage >= 1)
                {
                    m_pages[m_currentPage - 1].Switch(false);
                    m_skipButton.SetInteractive(true);
                }

                m_pages[m_currentPage].Switch(true);

                // A page time of 0 or less falls back to m_defaultDisplayTime.
                if (m_pages[m_currentPage].m_displayTime > 0f)
                {
                    m_currentPageDisplayTime = m_pages[m_currentPage].m_displayTime;
                }
                else
                {
                    m_currentPageDisplayTime = m_defaultDisplayTime;
                }
            }
        }

        // CLOSE - Close the Credits down.
        private void Close()
        {
            if (m_closing)
            {
                return;
            }
            m_closing = true;
            m_skipButton.SetInteractive(false);

            // If no GameManager is linked, LinkStandAlonePatch is called here, before the fade's
            // completion makes LoadOffice use GameManager.
            if (GameManager == null)
            {
                LinkStandAlonePatch();
            }

            m_canvasGroup.DOFade(0f, 2f).OnComplete(LoadOffice);
        }

        // LOADOFFICE - Change back to the office scene.
        private void LoadOffice()
        {
            GameManager.ChangeScene(Scenes.JobSelect);

            Destroy(gameObject);
        }
    }
}
