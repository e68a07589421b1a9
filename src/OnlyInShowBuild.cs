/*
 * Removes its own game object as soon as its Start runs.
 */
using UnityEngine;

public class OnlyInShowBuild : MonoBehaviour {
    void Start() {
        Destroy( gameObject);
    }
}
