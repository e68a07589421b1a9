/*
 * Relays the board's intro-finished call to the job select screen.
 */
using UnityEngine;

public class JobMapBoard : MonoBehaviour
{
	public Menus.JobSelect _jobSelect;

	public void IntroAnimationFinished()
	{
		_jobSelect.IntroAnimationFinished();
	}
}
