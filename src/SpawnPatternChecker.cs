/*
 * Checks the wave definitions assigned in the inspector once at Start and logs a summary. A wave
 * is flagged for too many patterns, too high a concurrency limit, literal types that are
 * prohibited or repeated where only one is allowed, or too many distinct enemy types. Warnings
 * count as faults just like errors. All thresholds are inspector fields.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpawnPatternChecker : MonoBehaviour {

	public EnemyType[] m_prohibitedDirectReferenceTypes;
	public EnemyType[] m_dontHaveMoreThanOneDirectReferenceTypes;
	public EnemyWaveDef[] m_waveDefs;

	public int m_errorWaveSize = 7;
	public int m_errorConcurrentEnemies = 6;
	public int m_warningEnemyVariation = 3;
	public int m_errorEnemyVariation = 5;

	private void Start() {
		int NumWavesFaulty = 0;
		foreach(EnemyWaveDef Def in m_waveDefs) {
			// CheckWaveValid returns true when the wave has a problem, so a true result adds to
			// the faulty count.
			if(CheckWaveValid(Def)) {
				NumWavesFaulty++;
			}
		}

		int Percent = 0;
		if(NumWavesFaulty > 0) {
			// Three faulty waves out of eight give 37.5, rounded to 38. The guard also avoids a
			// division when the array is empty.
			Percent = Mathf.RoundToInt((float)NumWavesFaulty/(float)m_waveDefs.Length * 100f);
		}

		Debug.Log("Checked " + m_waveDefs.Length + " waves and had " + NumWavesFaulty + " with errors (" + Percent + "%)");
	}

	bool CheckWaveValid(EnemyWaveDef waveDef) {
		bool HasError = false;
		// The limits are inclusive: with the default of 7, a wave of exactly 7 patterns already
		// errors.
		if(waveDef.Patterns.Length >= m_errorWaveSize) {
			Debug.LogError(waveDef.gameObject.name + " has " + waveDef.Patterns.Length + " enemies");
			HasError = true;
		}

		if(waveDef.MaxConcurrentEnemies >= m_errorConcurrentEnemies) {
			Debug.LogError(waveDef.gameObject.name + " has " + waveDef.MaxConcurrentEnemies + " concurrent enemies");
			HasError = true;
		}

		List<EnemyType> MultipleTypesFound = new List<EnemyType>();

		foreach(EnemySpawnPattern Pattern in waveDef.Patterns) {	
			if(Pattern.SpawnLiteralType != EnemyType.NONE) {
				Debug.Log(waveDef.gameObject.name + " is calling " + Pattern.SpawnLiteralType + " literally)");
				foreach(EnemyType ProhibitedType in m_prohibitedDirectReferenceTypes) {
					if(ProhibitedType == Pattern.SpawnLiteralType) {
						Debug.LogError(waveDef.gameObject.name + " is calling " + ProhibitedType + " literally");
						HasError = true;
					}
				}
				foreach(EnemyType SingleTypeAllowed in m_dontHaveMoreThanOneDirectReferenceTypes) {
					if(SingleTypeAllowed == Pattern.SpawnLiteralType) {
						// The first literal use of a single-allowed type is recorded; each later
						// one in the same wave is an error.
						if(MultipleTypesFound.Contains(Pattern.SpawnLiteralType)) {
							Debug.LogError(waveDef.gameObject.name + " is calling " + SingleTypeAllowed + " literally multiple times");
							HasError = true;
						}
						
						MultipleTypesFound.Add(Pattern.SpawnLiteralType);
					}
				}
			}

		}

		// Literal types and wave slot references are counted in separate lists, so slot 0 and any
		// literal type count as two distinct types.
		int NumTypesFound = 0;
		List<int> WaveTypesFound = new List<int>();
		List<EnemyType> LiteralTypesFound = new List<EnemyType>();
		foreach(EnemySpawnPattern Pattern in waveDef.Patterns) {
			if(Pattern.SpawnLiteralType != EnemyType.NONE) {
				if(!LiteralTypesFound.Contains(Pattern.SpawnLiteralType)) {
					LiteralTypesFound.Add(Pattern.SpawnLiteralType);
					NumTypesFound++;
				}
			} else {
				if(!WaveTypesFound.Contains(Pattern.TypeReferenceInWave)) {
					WaveTypesFound.Add(Pattern.TypeReferenceInWave);
					NumTypesFound++;
				}
			}
		}

		if(NumTypesFound >= m_errorEnemyVariation) {
			Debug.LogError(waveDef.gameObject.name + " is using " + NumTypesFound + " enemy types");
			HasError = true;
		} else if(NumTypesFound >= m_warningEnemyVariation) {
			Debug.LogWarning(waveDef.gameObject.name + " is using " + NumTypesFound + " enemy types");
			HasError = true;
		}

		if(HasError) {
			Debug.Log("----------");
		}

		return HasError;
	}
}
