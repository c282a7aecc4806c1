using UnityEngine;

/// <summary>
/// Small helpers shared by the scripts: colours from hex, number labels and activation.
/// </summary>
public static class RDGlobal
{
	// "202020FF" gives RGBA(0.13, 0.13, 0.13, 1); the alpha pair may be left out.
	public static Color HexToColor(string hex)
	{
		byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
		byte a = hex.Length >= 8 ? byte.Parse(hex.Substring(6, 2), System.Globalization.NumberStyles.HexNumber) : (byte)255;
		return new Color32(r, g, b, a);
	}

	// Whole numbers below a thousand, then thousands and millions with one decimal: 1500 gives 1.5K.
	public static string FormatNumber(float value)
	{
		return Format(value, "0.0");
	}

	// The same, without a trailing zero decimal: 2000 gives 2K rather than 2.0K.
	public static string FormatNumber_Without_Decimal_Zero(float value)
	{
		return Format(value, "0.#");
	}

	static string Format(float value, string decimals)
	{
		System.Globalization.CultureInfo c = System.Globalization.CultureInfo.InvariantCulture;
		if (Mathf.Abs(value) >= 1000000f)
			return (Mathf.FloorToInt(value / 100000f) / 10f).ToString(decimals, c) + "M";
		if (Mathf.Abs(value) >= 1000f)
			return (Mathf.FloorToInt(value / 100f) / 10f).ToString(decimals, c) + "K";
		return Mathf.FloorToInt(value + 0.0001f).ToString(c);
	}

	// Changes the object only when its state differs, so no needless enable or disable runs.
	public static void CustomActive(GameObject obj, bool status)
	{
		if (obj.activeSelf != status)
		{
			obj.SetActive(status);
		}
	}
}
