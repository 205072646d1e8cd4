/*
 * Fixed presets for how a match is played: which kind of user controls each side, screen layout,
 * intro animation, touchdowns needed, failures allowed and whether loot drops. Each preset is one
 * shared static instance, so every stage built with it reads the same object. Most setters are
 * private, but EnableFirstDowns and TouchdownsRequiredForWin are public, and writing them changes
 * that preset for every holder. FromName turns a data-file string into a preset.
 */
using System;

public class MatchType
{
	public static MatchType Tutorial = new MatchType {
        User1Type = UserType.Human,
        User2Type = UserType.Ai,
        IsTutorial = true,
        RandomLineShift = false,
        WinOnP1Lead = false,
        ScreenSetup = global::ScreenSetup.OneScreen,
        ShowIntroAnimation = false,
        TouchdownsRequiredForWin = 5,
		EnableLoot = false,
        FailuresAllowed = 0
	};

	public static MatchType Easy = new MatchType {
        User1Type = UserType.Human,
        User2Type = UserType.Ai,
        RandomLineShift = true,
        WinOnP1Lead = false,
        ScreenSetup = global::ScreenSetup.OneScreen,
        ShowIntroAnimation = true,
        EnableFirstDowns = true,
		EnableLoot = true,
        TouchdownsRequiredForWin = 3,
        FailuresAllowed = 2
	};

	public static MatchType Medium = new MatchType {
        User1Type = UserType.Human,
        User2Type = UserType.Ai,
        RandomLineShift = true,
        WinOnP1Lead = false,
        ScreenSetup = global::ScreenSetup.OneScreen,
        ShowIntroAnimation = true,
        EnableFirstDowns = true,
        TouchdownsRequiredForWin = 3,
        FailuresAllowed = 2,
		EnableLoot = true
	};

	/// <summary>
	/// Leaves RandomLineShift and EnableFirstDowns at false, and FromName has no case for it.
	/// </summary>
	public static MatchType TwoPlayer = new MatchType {
        User1Type = UserType.Human,
        User2Type = UserType.Human,
        WinOnP1Lead = false,
        ScreenSetup = global::ScreenSetup.SplitScreen,
        ShowIntroAnimation = true,
        TouchdownsRequiredForWin = 3,
        FailuresAllowed = 2,
		EnableLoot = true
	};

    public UserType User1Type { get; private set; }

    public UserType User2Type { get; private set; }

    public bool WinOnP1Lead { get; private set; }

    public bool IsTutorial { get; private set; }

    public ScreenSetup ScreenSetup { get; private set; }

    public bool ShowIntroAnimation { get; private set; }

    public bool RandomLineShift { get; private set; }

    public bool EnableFirstDowns { get; set; }

    /// <summary>
    /// 25 for every preset; there is no setter.
    /// </summary>
    public float StartingDistanceFromGoal
    {
        get { return 25f; }
    }

    public int TouchdownsRequiredForWin { get; set; }

    public bool EnableLoot { get; private set; }
    
    /// <summary>
    /// No preset sets it and the setter is private, so it is false on every instance.
    /// </summary>
    public bool RecordMisses { get; private set; }
    
    public int FailuresAllowed { get; private set; }

    public static MatchType FromName(string name)
    {
        // Matching is exact and case-sensitive; null or any other string falls through to the
        // exception.
        switch (name)
        {
            case "Tutorial":
                return Tutorial;
            case "Easy":
                return Easy;
            case "Medium":
                return Medium;
        }
        throw new ApplicationException("unknown match type " + name);
    }
}
