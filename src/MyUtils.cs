/// <summary>
/// Cuts names longer than the limit and appends "..."; with limit 5, "Alexander" becomes
/// "Alexa...".
/// </summary>
public static class MyUtils
{
	public static string CutText (string name, int LimitChar = Const.PLAYERNAME_CHARACTERS_LIMIT)
	{
		return name.Length > LimitChar ? name.Substring(0,LimitChar)+ "..." : name;
	}
}
