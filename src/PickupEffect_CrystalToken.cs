/*
 * Reports a token of the configured colour type to the crystal manager, but only when a
 * CrystalManager instance exists. DidSomething is set in either case.
 */
using UnityEngine;

public class PickupEffect_CrystalToken : PickupEffect
{
    [Tooltip("Colour of token")]
    public CrystalManager.TokenType m_tokenType;

    public override void DoUse(Pickup pickup, Transform playerTransform)
    {
        if (CrystalManager.Instance)
        {
            CrystalManager.Instance.TokenCollected(m_tokenType);
        }

        pickup.DidSomething = true;
    }
}
