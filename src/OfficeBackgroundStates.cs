/*
 * Office background states, from Standard (0) to Wrecked (5).
 */
using UnityEngine;

[System.Serializable]
public enum OfficeBackgroundStates
{
	Standard,
	Acullt2,
	Acullt3,
	Acullt4,
	Acullt5,
	Wrecked
}
