using System;
using UnityEngine;

/// <summary>
/// Text shown to the player: football downs and yards, countdowns, and the colour markup of
/// info and message texts.
/// </summary>
public static class Str {
  // Named colours the texts may use in place of a hex value, e.g. <color=em>QB</color>.
  private const string EmphasisColor = "#FFC800";

  /// <summary>
  /// The down as said in football: 1 gives "1st", 4 gives "4th".
  /// </summary>
  public static string ForDown(int down) {
    var lastTwo = down % 100;
    if (lastTwo >= 11 && lastTwo <= 13) {
      return down + "th";
    }
    switch (down % 10) {
      case 1: return down + "st";
      case 2: return down + "nd";
      case 3: return down + "rd";
      default: return down + "th";
    }
  }

  /// <summary>
  /// Whole yards, rounded up as on the yard marker, so 2.1 gives "3".
  /// </summary>
  public static string ForYards(float yards) {
    return Mathf.CeilToInt(yards).ToString();
  }

  /// <summary>
  /// Turns the named colours of the texts into rich-text colours, e.g. "<color=em>" into
  /// "<color=#FFC800>"; other tags are left as they are.
  /// </summary>
  public static string FormatAddColors(string text) {
    return text?.Replace("<color=em>", "<color=" + EmphasisColor + ">");
  }

  /// <summary>
  /// Hours, minutes and seconds, e.g. "01:05:09"; hours are not capped at 24 and a negative span
  /// shows as "00:00:00".
  /// </summary>
  public static string ToStringHhMmSs(TimeSpan span) {
    if (span < TimeSpan.Zero) {
      span = TimeSpan.Zero;
    }
    return string.Format("{0:00}:{1:00}:{2:00}", (int)span.TotalHours, span.Minutes, span.Seconds);
  }
}
