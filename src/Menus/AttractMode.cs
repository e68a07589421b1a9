/*
 * Idle demo screen that silences music and hides the pointer, then leaves for job select on the
 * first button or key press, restoring menu music and the pointer.
 */
using Rewired;
using UnityEngine;

namespace Menus
{
	public class AttractMode : Manager.GameSceneBase
	{
		private Player _player;

		private void Start()
		{
			GameManager.EnableMenuCamera(true);
			if (AudioManager.Instance)
				AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_None);
			MousePointer.Instance.Hide(true);
		}

		private void Update()
		{
			// Player 0 is fetched once ReInput.players exists; that frame and every earlier one
			// skips the input checks.
			if (_player == null)
			{
				if (ReInput.players != null)
				{
					_player = ReInput.players.GetPlayer(0);
				}
				return;
			}

			if (_player.GetButtonDown("Pause") || _player.GetButtonDown("FirePrimary") || _player.GetButtonDown("FireSecondary") || _player.GetButtonDown("UISubmit") || _player.GetButtonDown("UICancel") || Input.anyKeyDown)
			{
				Debug.Log("Exit attract Mode");
				GameManager.ChangeScene(Manager.Scenes.JobSelect);
				if (AudioManager.Instance)
					AudioManager.Instance.StartPlaying(AudioManager.Playlists.PL_Menu);
				MousePointer.Instance.Hide(false);
			}
		}
	}
}
