using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Colours from hex values and copies with another alpha.
/// </summary>
public static class ColorExtensions {
  /// <summary>
  /// A copy of the colour with the given alpha.
  /// </summary>
  public static Color A(this Color color, float alpha) {
    return new Color(color.r, color.g, color.b, alpha);
  }

  /// <summary>
  /// An opaque colour from 0xRRGGBB, e.g. 0xFF0000 is red.
  /// </summary>
  public static Color Col(this int rgb) {
    return new Color(((rgb >> 16) & 0xFF) / 255f, ((rgb >> 8) & 0xFF) / 255f, (rgb & 0xFF) / 255f, 1f);
  }

  /// <summary>
  /// An opaque colour from "RRGGBB" or "#RRGGBB"; anything else throws a FormatException.
  /// </summary>
  public static Color HexStringToColor(string hex) {
    var digits = hex.Trim().TrimStart('#');
    int rgb;
    if (digits.Length != 6 || !int.TryParse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out rgb)) {
      throw new FormatException("Not a RRGGBB colour: " + hex);
    }
    return rgb.Col();
  }
}
