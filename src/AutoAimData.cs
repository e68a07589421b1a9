/*
 * Serializable settings pairing a maximum distance with a tolerance angle, each shown with an
 * Inspector tooltip.
 */
using System;
using UnityEngine;

[Serializable]
public class AutoAimData
{
    [Tooltip("Max distance from the player that this point sits")]
    public float Distance;
    [Tooltip("Tolerance angle")]
    public float AngleTolerance;
}
