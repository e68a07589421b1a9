/*
 * At Start, copies the colour, alpha included, of the nearest SpriteRenderer on this object or its
 * ancestors into the assigned Spine skeleton's tint channels.
 */
using Spine.Unity;
using UnityEngine;

public class InheritParentColorSpine : MonoBehaviour
{
    [Tooltip("The spine object will inherit the parent color")]
    [SerializeField]
    private SkeletonAnimation targetSpine;

    private void Start()
    {
        Color color = gameObject.GetComponentInParent<SpriteRenderer>().color;

        targetSpine.skeleton.R = color.r;
        targetSpine.skeleton.G = color.g;
        targetSpine.skeleton.B = color.b;
        targetSpine.skeleton.A = color.a;
    }
}
