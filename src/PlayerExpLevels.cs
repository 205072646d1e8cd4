/// <summary>
/// Holds a level-to-experience table in which each entry gives the experience needed to pass from
/// its level to the next. Get reads an entry by level, and TotalExpRequiredForLevel sums the
/// entries below a level. LevelForTotalExp walks the entries, subtracting each one until the total
/// runs out. The struct's TotalExpRequired calls back into that sum.
/// </summary>
public struct PlayerExpLevelData {
  private readonly int _expRequired;
  private readonly int _level;

  public PlayerExpLevelData(int level, int expRequired) {
    _expRequired = expRequired;
    _level = level;
  }

  public int ExpRequired {
    get { return _expRequired; }
  }

  public int Level {
    get { return _level; }
  }

  public int TotalExpRequired {
    get { return PlayerExpLevels.TotalExpRequiredForLevel(_level); }
  }
}

public static class PlayerExpLevels {
  /// <summary>
  /// Entries are ordered by level starting at 1, so level n sits at index n - 1; the table ends at
  /// level 76.
  /// </summary>
  private static PlayerExpLevelData[] _data =
  {
    new PlayerExpLevelData(1, 25),
    new PlayerExpLevelData(2, 30),
    new PlayerExpLevelData(3, 40),
    new PlayerExpLevelData(4, 60),
    new PlayerExpLevelData(5, 80),
    new PlayerExpLevelData(6, 100),
    new PlayerExpLevelData(7, 130),
    new PlayerExpLevelData(8, 150),
    new PlayerExpLevelData(9, 180),
    new PlayerExpLevelData(10, 180),
    new PlayerExpLevelData(11, 210),
    new PlayerExpLevelData(12, 220),
    new PlayerExpLevelData(13, 220),
    new PlayerExpLevelData(14, 230),
    new PlayerExpLevelData(15, 240),
    new PlayerExpLevelData(16, 270),
    new PlayerExpLevelData(17, 280),
    new PlayerExpLevelData(18, 290),
    new PlayerExpLevelData(19, 290),
    new PlayerExpLevelData(20, 290),
    new PlayerExpLevelData(21, 310),
    new PlayerExpLevelData(22, 320),
    new PlayerExpLevelData(23, 330),
    new PlayerExpLevelData(24, 340),
    new PlayerExpLevelData(25, 350),
    new PlayerExpLevelData(26, 360),
    new PlayerExpLevelData(27, 370),
    new PlayerExpLevelData(28, 380),
    new PlayerExpLevelData(29, 390),
    new PlayerExpLevelData(30, 400),
    new PlayerExpLevelData(31, 530),
    new PlayerExpLevelData(32, 680),
    new PlayerExpLevelData(33, 830),
    new PlayerExpLevelData(34, 980),
    new PlayerExpLevelData(35, 1100),
    new PlayerExpLevelData(36, 1400),
    new PlayerExpLevelData(37, 1700),
    new PlayerExpLevelData(38, 2000),
    new PlayerExpLevelData(39, 2300),
    new PlayerExpLevelData(40, 2600),
    new PlayerExpLevelData(41, 3000),
    new PlayerExpLevelData(42, 3300),
    new PlayerExpLevelData(43, 3700),
    new PlayerExpLevelData(44, 4100),
    new PlayerExpLevelData(45, 4500),
    new PlayerExpLevelData(46, 5000),
    new PlayerExpLevelData(47, 5400),
    new PlayerExpLevelData(48, 5900),
    new PlayerExpLevelData(49, 6400),
    new PlayerExpLevelData(50, 7000),
    new PlayerExpLevelData(51, 7000),
    new PlayerExpLevelData(52, 8000),
    new PlayerExpLevelData(53, 9000),
    new PlayerExpLevelData(54, 10000),
    new PlayerExpLevelData(55, 11000),
    new PlayerExpLevelData(56, 12000),
    new PlayerExpLevelData(57, 13000),
    new PlayerExpLevelData(58, 14000),
    new PlayerExpLevelData(59, 15000),
    new PlayerExpLevelData(60, 16000),
    new PlayerExpLevelData(61, 17000),
    new PlayerExpLevelData(62, 18000),
    new PlayerExpLevelData(63, 19000),
    new PlayerExpLevelData(64, 20000),
    new PlayerExpLevelData(65, 21000),
    new PlayerExpLevelData(66, 22000),
    new PlayerExpLevelData(67, 23000),
    new PlayerExpLevelData(68, 24000),
    new PlayerExpLevelData(69, 26000),
    new PlayerExpLevelData(70, 27000),
    new PlayerExpLevelData(71, 29000),
    new PlayerExpLevelData(72, 30000),
    new PlayerExpLevelData(73, 32000),
    new PlayerExpLevelData(74, 33000),
    new PlayerExpLevelData(75, 35000),
    new PlayerExpLevelData(76, 36000)
  };

  public static PlayerExpLevelData Get(int level) {
    // Valid for levels 1 to 76.
    return _data[level - 1];
  }

  /// <summary>
  /// Total experience from level 1 to <paramref name="level"/>
  /// </summary>
  public static int TotalExpRequiredForLevel(int level) {
    int soFar = 0;
    // Sums the entries for levels 1 to level - 1; e.g. level 3 gives 25 + 30 = 55, and level 1
    // gives 0.
    for (int i = 1; i < level; i++) {
      soFar += _data[i - 1].ExpRequired;
    }
    return soFar;
  }

  /// <summary>
  /// Current level for <paramref name="totalExp"/>
  /// </summary>
  public static PlayerExpLevelData LevelForTotalExp(int totalExp) {
    var totalExpWork = totalExp;
    var level = 1;
    // Each pass subtracts the current level's requirement and advances while the remainder is zero
    // or more; e.g. 60 leaves 35, then 5, then goes negative at level 3's 40, returning level 3.
    // Exactly 55 also reaches level 3, and a negative total returns level 1.
    while ((totalExpWork = totalExpWork - _data[level - 1].ExpRequired) >= 0) {
      level++;
    }
    // Inputs must stay below the sum of all entries, since the loop stops only on a negative
    // remainder.
    return _data[level - 1];
  }
}
