/*
 * Plays "WindowLight" from a random point in its cycle at 0.8 to 1.2 times normal speed.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BossFightWindowAnimator : MonoBehaviour
{
    private void Start()
    {
        Animator anim = GetComponent<Animator>();

        anim.Play("WindowLight", -1, UnityEngine.Random.value);
        anim.speed = 1.0f + (UnityEngine.Random.value * 0.4f - 0.2f);
    }
}
