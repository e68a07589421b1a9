/*
 * Shows a Spine steam-jet animation pinned to the bone in attachBone that matches the player's
 * facing direction, moved there every frame. SteamVent switches it: turning on makes the renderer
 * visible and plays a start clip followed by a looping clip, while turning off plays an end clip
 * whose completion calls ResetSteam. Update then carries out that reset by hiding the renderer and
 * clearing the track. Playback is frozen while any menu is open.
 */
using UnityEngine;

public class PlayerCoolDownJet : MonoBehaviour
{
	public PlayerAnimationController PlayerAnimController;

	public Transform[] attachBone;

	private Spine.Unity.SkeletonAnimation mySkeletonAnimation;

	private MeshRenderer myMeshRenderer;

	private bool jetFiring;

	private bool resetSteam;

	private void Start()
	{
		this.mySkeletonAnimation = base.GetComponent<Spine.Unity.SkeletonAnimation>();
		this.myMeshRenderer = base.GetComponent<MeshRenderer>();
		this.myMeshRenderer.enabled = false;
	}

	private void Update()
	{
		// direction is used as an index, so attachBone needs an entry for every direction value
		// the controller can report.
		base.transform.position = this.attachBone[this.PlayerAnimController.direction].position;
		base.transform.rotation = this.attachBone[this.PlayerAnimController.direction].rotation;
		if (GameGlobals.Instance.InAnyMenu())
		{
			this.mySkeletonAnimation.timeScale = 0f;
		}
		else
		{
			this.mySkeletonAnimation.timeScale = 1f;
		}
		// The reset runs here, on a later Update after ResetSteam sets the flag, rather than
		// inside the animation's Complete callback.
		if (this.resetSteam)
		{
			this.resetSteam = false;
			this.myMeshRenderer.enabled = false;
			this.mySkeletonAnimation.state.SetEmptyAnimations(0f);
		}
	}

	public void SteamVent(bool Activate)
	{
		// Calls that repeat the current state do nothing, so the start clip is not restarted while
		// the jet is already firing.
		if (this.jetFiring != Activate)
		{
			if (Activate)
			{
				this.myMeshRenderer.enabled = true;
				this.mySkeletonAnimation.state.SetAnimation(0, "Cool_Down_Start", false);
				this.mySkeletonAnimation.state.AddAnimation(0, "Cool_Down", true, 0f);
			}
			else
			{
				this.mySkeletonAnimation.state.SetAnimation(0, "Cool_Down_End", false).Complete += delegate(Spine.TrackEntry a)
				{
					this.ResetSteam();
				};
			}
			this.jetFiring = Activate;
		}
	}

	public void ResetSteam()
	{
		this.resetSteam = true;
	}
}
