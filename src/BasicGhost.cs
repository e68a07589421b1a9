/*
 * Adds no behaviour of its own; its attribute forces a Suckable component onto the same
 * GameObject.
 */
using UnityEngine;

[RequireComponent(typeof(Suckable))]
public class BasicGhost : MonoBehaviour
{

}
