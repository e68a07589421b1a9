/*
 * Lets an animation event make the linked NewMoney interactive.
 */
using UnityEngine;

public class NewMoneyAnimationHandler : MonoBehaviour
{
    public NewMoney m_newMoney;

    public void MakeInteractive()
    {
        m_newMoney.MakeInteractive();
    }
}
