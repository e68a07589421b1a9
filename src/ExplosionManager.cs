/*
 * Keeps one scene-wide instance and destroys any later duplicate immediately. Explosions parent
 * themselves under it, so all of them can be destroyed together.
 */
using UnityEngine;

public class ExplosionManager : MonoBehaviour
{
	public static ExplosionManager Instance;
	private void Awake()
	{
		if ((bool)Instance && Instance != this)
		{
			Object.DestroyImmediate(base.gameObject);
		}
		else
		{
			Instance = this;
		}
	}
	private void Start()
	{
	}
	private void Update()
	{
	}
	public void DeleteAllExplosions()
	{
		Explosion[] componentsInChildren = GetComponentsInChildren<Explosion>();
		foreach (Explosion explosion in componentsInChildren)
		{
			Object.Destroy(explosion.gameObject);
		}
	}
}
