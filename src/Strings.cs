/*
 * Gives short calls to the framework's generic Strings class fixed to StringsKeys, for the current
 * language and string lookup.
 */
using UnityEngine;

public static class Strings
{
	public static SystemLanguage? MyLanguage
	{
		get { return FrozenFramework.Localization.Strings<StringsKeys>.MyLanguage; }
	}
	
	public static string Get(StringsKeys key)
	{
		return FrozenFramework.Localization.Strings<StringsKeys>.Get(key);
	}
}
