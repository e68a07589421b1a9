/*
 * Swaps in a random skeleton data asset at start, keeps the current skin name, reinitialises, then
 * disables itself.
 */
using Spine.Unity;
using UnityEngine;

[RequireComponent( typeof(SkeletonAnimation))]
public class UseRandomSpineSkeleton : MonoBehaviour {
    public SkeletonDataAsset[] randomSkellingtons;

    void Start() {
        SkeletonAnimation sa = GetComponent<SkeletonAnimation>();
        if ( sa) {
            // force the new skeleton as same skin has current
            string skin = sa.initialSkinName;
            // Integer Random.Range excludes the max, so any array index can be picked.
            sa.skeletonDataAsset = randomSkellingtons[Random.Range( 0, randomSkellingtons.Length)];
            sa.initialSkinName = skin;
            sa.Initialize( true);
        }
        enabled = false;
    }
}
