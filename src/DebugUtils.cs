/*
 * A single wrapper passing messages straight to Unity's error log.
 */
using UnityEngine;

public static class DebugUtils
{
	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
