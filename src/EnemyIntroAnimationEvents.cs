/*
 * Animation-event receiver for intro clips: two events play the current enemy's shout through
 * EnemyIntro, two play fixed sound effects.
 */
using UnityEngine;

public class EnemyIntroAnimationEvents : MonoBehaviour
{

    public void PlayAttackShout()
    {
        EnemyIntro.Instance.Anim_PlayShout();
    }


    public void PlayClawdeClank()
    {
        AudioManager.Instance.PlaySFX(null, "Enemy_ClawdeIntro");
    }

    public void PlayFoundryIntro() 
    {
        EnemyIntro.Instance.Anim_PlayShout();
    }

    public void PlayPotsDroneIntro()
    {
        AudioManager.Instance.PlaySFX(null, "EnemyAttack_Knife");
    }


}
