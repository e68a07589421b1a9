/*
 * Starts a chosen star animation at a random point in its cycle and at a random speed, so stars on
 * screen do not move in step.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class BossFightStarAnimator : MonoBehaviour
{
    private void Start()
    {
        Animator anim = GetComponent<Animator>();

        // The enum name is used as the state name; Random.value gives a normalized start time from
        // 0 to 1.
        anim.Play(myAnimation.ToString(), -1, UnityEngine.Random.value);
        // Speed is 1.0 plus a value from -0.2 to 0.2, giving 0.8 to 1.2.
        anim.speed = 1.0f + (UnityEngine.Random.value * 0.4f - 0.2f);
    }

    public Anims myAnimation;
    public enum Anims
    {
        StarBigScaleInOut,
        StarMidWobbleUpDown,
        StarSmallBigThenVanish
    }
}
