/// <summary>
/// Game languages between NONE (0) and MAX (18), one past BrazilianPortugese.
/// </summary>
public enum Languages
{
	NONE,
	English,
	German,
	Russian,
	French,
	Spanish,
	Chinese,
	Japanese,
	American,
	Australian,
	FrenchCanadian,
	Italian,
	ChineseTraditional,
	Korean,
	Turkish,
	Arabic,
	Dutch,
	BrazilianPortugese,
	MAX
}
