// Stand-in for the Mixer interactivity plug-in (Microsoft.Mixer): not the real plug-in; just what the game code calls.
using UnityEngine;

namespace Microsoft.Mixer
{
	/// <summary>
	/// The service can't be reached from here: Initialize fails, the manager never connects, and
	/// no control ever receives input or a transaction.
	/// </summary>
	public class InteractivityManager
	{
		private static InteractivityManager s_instance;

		public static InteractivityManager SingletonInstance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new InteractivityManager();
				}
				return s_instance;
			}
		}

		public InteractivityState InteractivityState { get; private set; }

		// No short code is ever issued without the service.
		public string ShortCode { get; private set; }

		/// <summary>
		/// Answers false: the service is unavailable, so interactivity stays disabled.
		/// </summary>
		public bool Initialize(bool goInteractive = true)
		{
			Debug.LogWarning("Mixer: the interactivity service is unavailable");
			InteractivityState = InteractivityState.InteractivityDisabled;
			return false;
		}

		// Only a transaction the service issued can be captured; there are none.
		public void CaptureTransaction(string transactionID)
		{
		}

		public static void GetButtonTransactionInfo(string controlID, out string participantName, out string transactionID)
		{
			participantName = null;
			transactionID = null;
		}

		public static void GetButtonUserInfo(string controlID, out string participantName)
		{
			participantName = null;
		}
	}
}
