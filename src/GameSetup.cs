/*
 * Pairs the chosen player character, man or woman, with job parameters.
 */
using UnityEngine;

public struct GameSetup
{
	public enum Character
	{
		Man,
		Woman
	}
	
	public Character character;

	public JobParams jobParams;
}
