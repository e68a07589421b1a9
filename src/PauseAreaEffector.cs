using UnityEngine;
/// <summary>
/// Takes the attached area effector and pauses it when the game is paused.
/// </summary>
public class PauseAreaEffector : MonoBehaviour
{
    private AreaEffector2D areaEffector;
    // Start is called before the first frame update
    void Start()
    {
        // Only reads the component when nothing is already assigned.
        if (areaEffector == null)
        {
            areaEffector = gameObject.GetComponent<AreaEffector2D>();
        }

        if (areaEffector == null)
        {
            Debug.LogWarning("Area Effector does not exist on object: " + gameObject + ". This script should only be attached to objects with an Area Effectors");
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Toggles only on a change of state, so each frame of pause or play writes enabled at most
        // once.
        if (!GameGlobals.Instance.IsPlaying())
        {
            if (areaEffector != null)
            {
                if (areaEffector.enabled)
                {
                    areaEffector.enabled = false;
                }
            }
        }
        else
        {
            if (areaEffector != null)
            {
                if (!areaEffector.enabled)
                {
                    areaEffector.enabled = true;
                }
            }
        }
    }
}
