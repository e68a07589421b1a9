/*
 * Serializable configuration for one enemy type: prefab names, spawn bias, swarm data, size flag,
 * per-room, per-floor and per-building caps, and an environment lock. Prefabs come from Resources
 * and are cached in private fields. LoadPrefabsAsync fills that cache when run as a coroutine. The
 * Prefab and IntroPrefab getters fall back to a blocking load with a warning whenever their cache
 * is empty. Intro prefabs are loaded with an Intros path prefix.
 */
using System;
using System.Collections;
using UnityEngine;

[System.Serializable]
public class EnemyTypeData {
	public EnemyType type;
	[Tooltip("The name of this enemy's prefab.")]
	public string prefabName;
	private GameObject _cachedPrefab;
	[Tooltip("The name of this enemy's intro prefab. Must be located in the Intros folder.")]
	public string introPrefabName;
	private GameObject _cachedIntroPrefab;
	[Tooltip("Spawn biase is based on enemy difficulty")]
	public ScalingValue spawnBias;
	[Tooltip("Swarm amounts are based on room difficulty")]
	public SwarmSpawnData swarmSpawnData;
	[Tooltip("Is this classed as a large enemy?")]
	public bool large;
	[Tooltip("How many of this enemy can spawn in a room? (0 = infinite)")]
	public int maxPerRoom;
	[Tooltip("How many of this enemy can spawn in a floor? (0 = infinite)")]
	public int maxPerFloor;
	[Tooltip("How many of this enemy can spawn in a building? (0 = infinite)")]
	public int maxPerBuilding;
	public EnemyEnvironmentLock EnvironmentLock;

	public string nickname;
	private string _cachedTextID;

	public GameObject Prefab {
		get {
			// A failed load leaves the cache null, so every later access logs again and retries
			// the load.
			if (_cachedPrefab == null) {
				Debug.LogWarningFormat("Enemy prefab for {0} had not been cached and had to be loaded on the main thread.", type.ToString());
				if (string.IsNullOrEmpty(prefabName)) {
					Debug.LogErrorFormat("No prefab name set for enemy {0}.", type.ToString());
				} else {
					_cachedPrefab = Resources.Load<GameObject>(prefabName);
					if (_cachedPrefab == null) {
						Debug.LogErrorFormat("Failed to load enemy prefab {0} (type: {1})!", prefabName, type.ToString());
					}
				}
			}
			return _cachedPrefab;
		}
	}

	public GameObject IntroPrefab {
		get {
			// An empty introPrefabName means no intro, and the getter returns null without a
			// warning.
			if (_cachedIntroPrefab == null && !string.IsNullOrEmpty(introPrefabName)) {
				Debug.LogWarningFormat("Enemy intro prefab for {0} had not been cached and had to be loaded on the main thread.", type.ToString());
				_cachedIntroPrefab = Resources.Load<GameObject>("Intros\\" + introPrefabName);
				if (_cachedIntroPrefab == null) {
					Debug.LogErrorFormat("Failed to load enemy intro prefab {0} from Resources!", introPrefabName);
				}
			}
			return _cachedIntroPrefab;
		}
	}

	public string GetTextID() {
		if (_cachedTextID == null) {
			// Built once and reused; a type named Foo gives ENEMY_FOO.
			_cachedTextID = "ENEMY_" + type.ToString().ToUpper();
		}
		return _cachedTextID;
	}

	public IEnumerator LoadPrefabsAsync() {
		// Each load is skipped when its prefab is already cached, so running this again only
		// fetches what is missing.
		if (_cachedPrefab == null) {
			ResourceRequest request = Resources.LoadAsync<GameObject>(prefabName);
			// Yielding the ResourceRequest resumes the coroutine once the asset has finished
			// loading.
			yield return request;
			if (request.asset != null) {
				_cachedPrefab = (GameObject)request.asset;
			} else {
				Debug.LogErrorFormat("Enemy {0} failed to load their prefab {1}! ", type.ToString(), prefabName);
			}
		}
		if (_cachedIntroPrefab == null && !string.IsNullOrEmpty(introPrefabName)) {
			ResourceRequest request = Resources.LoadAsync<GameObject>("Intros\\" + introPrefabName);
			yield return request;
			if (request.asset != null) {
				_cachedIntroPrefab = (GameObject)request.asset;
			} else {
				Debug.LogErrorFormat("Enemy {0} failed to load their intro prefab {1}! ", type.ToString(), introPrefabName);
			}
		}
	}

	/// <summary>
	/// Defines in what environemnts this enemy has to be alive to appear
	/// </summary>
	[Serializable]
	public struct EnemyEnvironmentLock {
		public JobEnvironment Environment;
		public int MinimumJobs;
	}
}
