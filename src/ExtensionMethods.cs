using UnityEngine;
using System.Collections;
using System.Globalization;

public static class ExtensionMethods {

	/// <summary>
	/// "RRGGBB" or "RRGGBBAA", with or without a leading '#'. Without alpha the color is opaque.
	/// "FF8000" gives (255, 128, 0, 255).
	/// </summary>
	public static Color HexToColor(this string hex) {
		hex = hex.TrimStart('#');
		byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
		byte a = (hex.Length >= 8) ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
		return new Color32(r, g, b, a);
	}

	/// <summary>
	/// Adds the pair and returns the same table, so calls can be chained.
	/// </summary>
	public static Hashtable AddToTable(this Hashtable table, object key, object value) {
		table.Add(key, value);
		return table;
	}
}
