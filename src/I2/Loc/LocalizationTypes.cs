/*
 * Localization contracts for parameter lookup and bundle loading, plus flag and mode enums.
 */
namespace I2.Loc
{
	public interface ILocalizationParamsManager
	{
		string GetParameterValue(string Param);
	}

	public interface IResourceManager_Bundles
	{
		T LoadFromBundle<T>(string path) where T : UnityEngine.Object;
	}

	public enum TranslationFlag : byte
	{
		/// <summary>
		/// The type is byte-backed, so AutoTranslated_All at 255 sets every bit and covers both 1
		/// and 2 when tested bitwise.
		/// </summary>
		AutoTranslated_Normal = 1,
		AutoTranslated_Touch = 2,
		AutoTranslated_All = 255
	}

	public enum eLanguageDataFlags
	{
		/// <summary>
		/// The values 1, 2 and 4 are separate bits, so they can be combined.
		/// </summary>
		DISABLED = 1,
		KEEP_LOADED = 2,
		NOT_LOADED = 4
	}

	public enum ePluralType
	{
		Zero,
		One,
		Two,
		Few,
		Many,
		Plural
	}

	public enum eSpreadsheetUpdateMode
	{
		None,
		Replace,
		Merge,
		AddNewTerms
	}

	public enum eTransTag_Input
	{
		Any,
		PC,
		Touch,
		VR,
		XBox,
		PS4,
		Controller
	}
}
