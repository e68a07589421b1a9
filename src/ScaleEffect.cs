/*
 * Tweens groups of objects toward a scale-up and a scale-down end size after a random delay, using
 * DOTween. Start rolls the delay and the tween duration from their ranges and can randomize the
 * end sizes. Update counts the delay down only while the game is playing, then starts every tween
 * once and disables the two components on turnOffObjectComponents. PauseTween pauses and resumes
 * those tweens with the game, and RemoveColliders disables the Collider2D on each listed object
 * either when each tween starts or when it completes, as onComplete decides.
 */
using UnityEngine;
using DG.Tweening;
/// <summary>
/// Makes a gameobject do a scale effect to a certain size in runtime. 
/// DOTween is used for the scaling animations so it could also be used to drag objects around and setting their rotations.
/// </summary>
public class ScaleEffect : MonoBehaviour
{
    [Header("Scale Up")]
    [Tooltip("What is the end size?")]
    [SerializeField] Vector3 scaleUpEndSize;
    [Tooltip("Which objects to scale up?")]
    [SerializeField] GameObject[] objectsToScaleUp;

    [Header("Scale Down")]
    [Tooltip("What is the end size?")]
    [SerializeField] Vector3 scaleDownEndSize;
    [Tooltip("Which objects to scale down?")]
    [SerializeField] GameObject[] objectsToScaleDown;

    [Header("Scaling Values")]
    [Tooltip("Will randomize the selected scale a bit")]
    [SerializeField] bool randomizeScaleUp;
    [SerializeField] bool randomizeScaleDown;
    [Tooltip("How fast to scale?")]
    [SerializeField] ScalingValue scaleSpeed;
    [Tooltip("How long to wait before scaling?")]
    [SerializeField] ScalingValue waitTime;

    [Tooltip("Turn off navMesh and Shadow components from object?")]
    [SerializeField] GameObject turnOffObjectComponents;

    [Tooltip("Should I remove any colliders?")]
    [SerializeField] GameObject[] collidersToRemove;
    [Tooltip("Should I remove the colliders on the start of the scale effect or on its completion?")]
    [SerializeField] bool onComplete = true;

    private bool m_paused;
    private float m_scaleSpeed;
    private float m_waitTime;
    private bool m_startScaling;

    // Start is called before the first frame update
    void Start()
    {
        // Both values are drawn once, so every object in both groups shares the same delay and
        // duration.
        m_waitTime = Random.Range(waitTime.minValue, waitTime.maxValue);
        m_scaleSpeed = Random.Range(scaleSpeed.minValue, scaleSpeed.maxValue);

        // The integer overload of Random.Range excludes its maximum, so this is always 2 and each
        // randomized axis lands within half its value either side: an x of 4 becomes a value
        // between 2 and 6.
        int randomScaleValue = Random.Range(2, 3);
        if (randomizeScaleUp)
        {
            // Only x and y are randomized; z keeps the value set in the inspector.
            scaleUpEndSize.x = Random.Range(scaleUpEndSize.x - scaleUpEndSize.x / randomScaleValue, scaleUpEndSize.x + scaleUpEndSize.x / randomScaleValue);
            scaleUpEndSize.y = Random.Range(scaleUpEndSize.y - scaleUpEndSize.y / randomScaleValue, scaleUpEndSize.y + scaleUpEndSize.y / randomScaleValue);
        }

        if (randomizeScaleDown)
        {
            scaleDownEndSize.x = Random.Range(scaleDownEndSize.x - scaleDownEndSize.x / randomScaleValue, scaleDownEndSize.x + scaleDownEndSize.x / randomScaleValue);
            scaleDownEndSize.y = Random.Range(scaleDownEndSize.y - scaleDownEndSize.y / randomScaleValue, scaleDownEndSize.y + scaleDownEndSize.y / randomScaleValue);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!GameGlobals.Instance.IsPlaying())
        {
            PauseTween(true);
            return;
        }
        
        PauseTween(false);

        // The delay is only consumed on playing frames, because the paused branch above returns
        // first.
        m_waitTime -= Time.deltaTime;

        // m_startScaling makes this block run once; after that Update only keeps the tweens' pause
        // state in step with the game.
        if (m_waitTime <= 0 && !m_startScaling)
        {
            //Scale up
            if (objectsToScaleUp != null)
            {
                ScaleUp();
            }

            //Scale down
            if (objectsToScaleDown != null)
            {
                ScaleDown();
            }

            if (turnOffObjectComponents != null)
            {
                turnOffObjectComponents.GetComponent<SFPolygon>().enabled = false;
                turnOffObjectComponents.GetComponent<NavMeshObstacle2D>().enabled = false;
            }

            m_startScaling = true;
        }
    }

    private void ScaleUp()
    {
        if (onComplete)
        {
            // Each tween gets its own callback, so RemoveColliders can run once per object;
            // disabling an already disabled collider changes nothing.
            for (int i = 0; i < objectsToScaleUp.Length; i++)
            {
                if (objectsToScaleUp[i] != null)
                    objectsToScaleUp[i].transform.DOScale(scaleUpEndSize, m_scaleSpeed).OnComplete(RemoveColliders);
            }
        }
        else
        {
            for (int i = 0; i < objectsToScaleUp.Length; i++)
            {
                if (objectsToScaleUp[i] != null)
                    objectsToScaleUp[i].transform.DOScale(scaleUpEndSize, m_scaleSpeed).OnStart(RemoveColliders);
            }
        }
    }

    private void ScaleDown()
    {
        if (onComplete)
        {
            for (int i = 0; i < objectsToScaleDown.Length; i++)
            {
                if (objectsToScaleDown[i] != null)
                    objectsToScaleDown[i].transform.DOScale(scaleDownEndSize, m_scaleSpeed).OnComplete(RemoveColliders);
            }
        }
        else
        {
            for (int i = 0; i < objectsToScaleDown.Length; i++)
            {
                if (objectsToScaleDown[i] != null)
                    objectsToScaleDown[i].transform.DOScale(scaleDownEndSize, m_scaleSpeed).OnStart(RemoveColliders);
            }
        }
    }

    /// <summary>
    /// m_paused starts false, so a call that repeats the current state returns at once, including
    /// the resume on the first playing frame.
    /// </summary>
    void PauseTween(bool pause = true) {
        if(m_paused == pause)
            return;
        
        m_paused = pause;
        // DOPause and DOPlay act on every tween whose target is that transform, not only the ones
        // started here.
        if(m_paused){
            for (int i = 0; i < objectsToScaleUp.Length; i++)
            {
                if (objectsToScaleUp[i] != null)
                    objectsToScaleUp[i].transform.DOPause();
            }  

            for (int i = 0; i < objectsToScaleDown.Length; i++)
            {
                if (objectsToScaleDown[i] != null)
                    objectsToScaleDown[i].transform.DOPause();
            }
        }
        else {
            for (int i = 0; i < objectsToScaleUp.Length; i++)
            {
                if (objectsToScaleUp[i] != null)
                    objectsToScaleUp[i].transform.DOPlay();
            }  
            
            for (int i = 0; i < objectsToScaleDown.Length; i++)
            {
                if (objectsToScaleDown[i] != null)
                    objectsToScaleDown[i].transform.DOPlay();
            }
        }
    }

    private void RemoveColliders()
    {
        if (collidersToRemove == null)
            return;

        for (int i = 0; i < collidersToRemove.Length; i++)
        {
            if (collidersToRemove[i] != null)
            {
                // GetComponent returns only the first Collider2D on each object, so any further
                // colliders on it stay enabled.
                Collider2D _col = collidersToRemove[i].GetComponent<Collider2D>();
                if (_col != null)
                {
                    _col.enabled = false;
                }
            }
        }
    }
}
