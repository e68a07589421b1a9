/*
 * Once GameGlobals reports that the player died, hides this object's sprite if it has one, then
 * disables itself so the check stops.
 */
using UnityEngine;

public class TurnOffSpriteWhenPlayerDies : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        if (GameGlobals.Instance && GameGlobals.Instance.CurrentState == GameGlobals.GameState.GS_PlayerDied)
        {
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();

            if(sprite)
            {
                sprite.enabled = false;
            }

            this.enabled = false;
        }
    }
}
