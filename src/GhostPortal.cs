/*
 * Plays the portal sound while this object exists and stops it on destroy or when ShutUp is
 * called. Each call is skipped if there is no AudioManager.
 */
using UnityEngine;

public class GhostPortal : MonoBehaviour
{
	public float m_volume = 1f;

	private void Start()
	{
		if ((bool)AudioManager.Instance)
		{
			AudioManager.Instance.PlayGhostPortal(m_volume);
		}
	}

	private void OnDestroy()
	{
		Debug.Log(base.gameObject.name + " OnDestroy");
		if ((bool)AudioManager.Instance)
		{
			AudioManager.Instance.StopGhostPortal();
		}
	}

	public void ShutUp()
	{
		if ((bool)AudioManager.Instance)
		{
			AudioManager.Instance.StopGhostPortal();
		}
	}
}
