public enum Language
{
	// English first: a flag button whose EnumLanguage is not set means English.
	English,
	Dutch,
	Russian,
	ChineseSimp
}
