using UnityEngine;

/// <summary>
/// Called at the end of the wipe animation. It triggers whichever of the three linked targets are
/// assigned.
/// </summary>
public class ScreenWipeGhost : MonoBehaviour
{
    public Menus.JobSelect _jobSelect;
    public CutsceneManager _cutsceneManager;
    public LoadingScreen _loadingScreen;

    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void AnimationFinished()
    {
        if (_jobSelect != null)
        {
            _jobSelect.PlayNextScene();
        }
       
        if (_cutsceneManager != null)
        {
            _cutsceneManager.WipeFinished();
        }
        
        if (_loadingScreen != null)
        {
            _loadingScreen.StartLoadingGame();
        }
    }
}
