// Stand-in for I2 Localization (I2.Loc): not the real plug-in; just what the game code calls.
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace I2.Loc
{
	/// <summary>
	/// The term table is an asset and doesn't ship: only the terms the host hands in translate, any
	/// other is unknown and translates to null. The languages are those the game's LanguageManager
	/// treats as present.
	/// </summary>
	public static class LocalizationManager
	{
		static readonly string[] s_languages =
		{
			"English", "German", "Russian", "French", "Spanish", "Chinese", "Japanese", "Arabic",
			"BrazilianPortugese", "ChineseTraditional", "Italian", "Korean", "Turkish"
		};

		static string s_currentLanguage = s_languages[0];

		static readonly Dictionary<string, string> s_terms = new Dictionary<string, string>();

		// Host side: a test hands in a term of the table, as the project's asset would hold it.
		public static void AddTerm(string Term, string Translation)
		{
			s_terms[Term] = Translation;
		}

		internal static void ClearTerms()
		{
			s_terms.Clear();
		}

		/// <summary>
		/// A language that isn't present is ignored; a change localizes every Localize again.
		/// </summary>
		public static string CurrentLanguage
		{
			get { return s_currentLanguage; }
			set
			{
				if (!HasLanguage(value) || value == s_currentLanguage)
				{
					return;
				}
				s_currentLanguage = value;
				foreach (Localize localize in UnityEngine.Object.FindObjectsOfType<Localize>())
				{
					localize.OnLocalize();
				}
			}
		}

		public static bool HasLanguage(string Language)
		{
			return Array.IndexOf(s_languages, Language) >= 0;
		}

		public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, UnityEngine.GameObject localParametersRoot = null, string overrideLanguage = null)
		{
			string translation;
			return Term != null && s_terms.TryGetValue(Term, out translation) ? translation : null;
		}

		public static string GetTermTranslation(string Term)
		{
			return GetTranslation(Term);
		}
	}

	/// <summary>
	/// Puts the translation of Term into the text on the same object; an unknown term leaves the
	/// text as it is.
	/// </summary>
	public class Localize : MonoBehaviour
	{
		string mTerm = string.Empty;

		public string Term
		{
			get { return mTerm; }
			set
			{
				mTerm = value;
				OnLocalize();
			}
		}

		void OnEnable()
		{
			OnLocalize();
		}

		public void OnLocalize()
		{
			string translation = LocalizationManager.GetTranslation(mTerm);
			TMP_Text target = GetComponent<TMP_Text>();
			if (translation != null && target != null)
			{
				target.text = translation;
			}
		}
	}
}
