/*
 * Component whose Start is empty, so it changes nothing while running.
 */
using UnityEngine;

public class NotInShowBuild : MonoBehaviour {
    void Start() {
    }
}
