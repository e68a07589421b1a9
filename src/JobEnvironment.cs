/*
 * The five job settings, from Office (0) to Ghost (4).
 */
using UnityEngine;

public enum JobEnvironment
{
	Office,
	Park,
	Restaurant,
	Industrial,
	Ghost
}
