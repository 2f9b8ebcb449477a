using UnityEngine;
using System.Globalization;

public static class ExtensionMethods {
	public static string ToHexStringRGB(this Color32 c)
	{
		// Despite the name, the output includes alpha, giving eight digits such as FF8000FF.
		return c.r.ToString("X2") + c.g.ToString("X2") + c.b.ToString("X2") + c.a.ToString("X2");
	}
	
	public static string ToHexStringRGB(this Color c)
	{
		return ((Color32)c).ToHexStringRGB();
	}
	
	public static Color FromHexString(this Color c, string hex)
	{
		// Any "0x" or "#" is removed wherever it appears, not only at the start.
		hex = hex.Replace ("0x", "");//in case the string is formatted 0xFFFFFF
		hex = hex.Replace ("#", "");//in case the string is formatted #FFFFFF
		byte a = 255;//assume fully visible unless specified in hex
		// At least six hex digits are needed, otherwise Substring throws.
		byte r = byte.Parse (hex.Substring (0,2), NumberStyles.HexNumber);
		byte g = byte.Parse (hex.Substring (2,2), NumberStyles.HexNumber);
		byte b = byte.Parse (hex.Substring (4,2), NumberStyles.HexNumber);
		//Only use alpha if the string has enough characters
		if (hex.Length == 8){
			a = byte.Parse (hex.Substring (6,2), NumberStyles.HexNumber);
		}
		return new Color32(r,g,b,a);
	}
}
