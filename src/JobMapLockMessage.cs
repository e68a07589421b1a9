/*
 * Shows the amount needed to unlock, formatted as money.
 */
using TMPro;
using UnityEngine;

public class JobMapLockMessage : MonoBehaviour
{
	[Header("Handles")]
	public TextMeshProUGUI _lockedMessage;

	public void SetUnlockValue(int amount)
	{
		_lockedMessage.text = AWUtils.FormatMoney(amount);
	}
}
