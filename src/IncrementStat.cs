/*
 * Registers the named special stat with StatManager at Start, then destroys its own GameObject.
 */
using UnityEngine;

public class IncrementStat : MonoBehaviour 
{
	[Tooltip("Special stat to increment")]
	public string StatName;

	void Start () 
	{
		StatManager.Instance.RegisterSpecialStat(StatName);

		Destroy(gameObject);
	}
}
