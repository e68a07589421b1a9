// Stand-in for TextMesh Pro (TMPro): not the real plug-in; just what the game code calls.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_FontAsset : ScriptableObject
	{
	}

	public class TMP_TextInfo
	{
		public int characterCount;
	}

	/// <summary>
	/// Holds the text and its layout settings; nothing is drawn. textInfo counts the characters
	/// of the text without its rich-text tags.
	/// </summary>
	public abstract class TMP_Text : MaskableGraphic
	{
		static readonly Regex s_tags = new Regex("<[^>]*>");

		string m_text = string.Empty;

		public int maxVisibleCharacters = 99999;
		public Vector4 margin;
		public float fontSizeMin;
		public float fontSizeMax = 72f;
		public readonly TMP_TextInfo textInfo = new TMP_TextInfo();

		public virtual string text
		{
			get { return m_text; }
			set
			{
				m_text = value;
				ForceMeshUpdate();
			}
		}

		public void SetText(string text)
		{
			this.text = text;
		}

		public void ForceMeshUpdate()
		{
			textInfo.characterCount = string.IsNullOrEmpty(m_text) ? 0 : s_tags.Replace(m_text, string.Empty).Length;
		}
	}

	public class TextMeshProUGUI : TMP_Text
	{
	}

	public class TextMeshPro : TMP_Text
	{
	}

	public class TMP_InputField : Selectable
	{
		string m_text = string.Empty;

		public int characterLimit;

		public bool isFocused { get; private set; }

		/// <summary>
		/// A positive characterLimit cuts longer text.
		/// </summary>
		public string text
		{
			get { return m_text; }
			set
			{
				m_text = value ?? string.Empty;
				if (characterLimit > 0 && m_text.Length > characterLimit)
				{
					m_text = m_text.Substring(0, characterLimit);
				}
			}
		}

		public void ActivateInputField()
		{
			isFocused = true;
		}
	}
}
