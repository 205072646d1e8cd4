/*
 * TeamLevels builds a fixed table of levels 1 to 90 in its static constructor and converts between
 * a level and total experience. Each TeamLevelData stores a level's experience cost and derives
 * stat caps and gold from the level number. A level's ExpRequired is the amount needed to move on
 * from it, since totals sum the entries below the target level.
 */
using System.Collections.Generic;

public class TeamLevelData {
    int _level;
    int _expRequired;
    Circuit _unlocksCircuit;

    public TeamLevelData(int level, int expRequired, Circuit unlocksCircuit)
    {
        _level = level;
        _expRequired = expRequired;
        _unlocksCircuit = unlocksCircuit;
    }

    public int Level {
        get {
            return _level;
        }
    }

    public int ExpRequired {
        get {
            return _expRequired;
        }
    }

    public Circuit UnlocksCircuit {
        get {
            return _unlocksCircuit;
        }
    }

    public int MaxHeroLevel {
        get {
            // Below 20 the cap is 10 + level/2 with integer division, for example level 7 gives 13
            // and 19 gives 19. From 20 on it equals the level, so there is no jump at the switch.
            return _level < 20 ? 10 + (_level / 2) : _level;
        }
    }

    public int MaxStamina {
        get {
            // Rises by 3 every three levels: levels 1-3 give 60, 4-6 give 63, and level 10 gives
            // 69.
            return 60 + ((_level - 1) / 3 * 3);
        }
    }

    public int GoldReward {
        get {
            var goldPerLevel = 12;
            // Odd levels and level 2 pay 12 gold, and every other even level pays 0; for example 3
            // gives 12 and 4 gives 0.
            return _level % 2 == 1 || _level == 2 ? goldPerLevel : 0;
        }
    }
}

public static class TeamLevels {
    static List<TeamLevelData> _data;

    /// <summary>
    /// Runs on first use of TeamLevels and reads StageManager.Inst, which must exist by then.
    /// Entries are added in level order, so a list index equals level - 1.
    /// </summary>
    static TeamLevels() {
        _data = new List<TeamLevelData>();
        AddLevel(1, 25, StageManager.Inst.Rookie);
        AddLevel(2, 25, null);
        AddLevel(3, 25, null);
        AddLevel(4, 30, null);
        AddLevel(5, 30, null);
        AddLevel(6, 30, null);
        AddLevel(7, 50, null);
        AddLevel(8, 80, null);
        AddLevel(9, 100, null);
        AddLevel(10, 130, null);
        AddLevel(11, 130, null);
        AddLevel(12, 130, null);
        AddLevel(13, 130, null);
        AddLevel(14, 130, null);
        AddLevel(15, 130, null);
        AddLevel(16, 130, null);
        AddLevel(17, 130, null);
        AddLevel(18, 140, null);
        AddLevel(19, 140, null);
        AddLevel(20, 140, null);
        AddLevel(21, 150, null);
        AddLevel(22, 150, null);
        AddLevel(23, 160, null);
        AddLevel(24, 160, null);
        AddLevel(25, 200, null);
        AddLevel(26, 200, null);
        AddLevel(27, 240, null);
        AddLevel(28, 280, null);
        AddLevel(29, 300, null);
        AddLevel(30, 350, null);
        AddLevel(31, 400, null);
        AddLevel(32, 450, null);
        AddLevel(33, 500, null);
        AddLevel(34, 610, null);
        AddLevel(35, 720, null);
        AddLevel(36, 830, null);
        AddLevel(37, 1100, null);
        AddLevel(38, 1200, null);
        AddLevel(39, 1200, null);
        AddLevel(40, 1500, null);
        AddLevel(41, 1700, null);
        AddLevel(42, 1700, null);
        AddLevel(43, 1700, null);
        AddLevel(44, 1700, null);
        AddLevel(45, 1800, null);
        AddLevel(46, 2000, null);
        AddLevel(47, 2000, null);
        AddLevel(48, 2000, null);
        AddLevel(49, 2200, null);
        AddLevel(50, 2300, null);
        AddLevel(51, 2300, null);
        AddLevel(52, 2300, null);
        AddLevel(53, 2500, null);
        AddLevel(54, 2700, null);
        AddLevel(55, 2700, null);
        AddLevel(56, 2800, null);
        AddLevel(57, 3000, null);
        AddLevel(58, 3200, null);
        AddLevel(59, 3300, null);
        AddLevel(60, 3300, null);
        AddLevel(61, 3300, null);
        AddLevel(62, 3500, null);
        AddLevel(63, 3600, null);
        AddLevel(64, 3700, null);
        AddLevel(65, 3800, null);
        AddLevel(66, 4000, null);
        AddLevel(67, 4200, null);
        AddLevel(68, 4300, null);
        AddLevel(69, 4500, null);
        AddLevel(70, 4700, null);
        AddLevel(71, 4700, null);
        AddLevel(72, 4700, null);
        AddLevel(73, 4700, null);
        AddLevel(74, 4700, null);
        AddLevel(75, 4700, null);
        AddLevel(76, 4700, null);
        AddLevel(77, 4700, null);
        AddLevel(78, 4700, null);
        AddLevel(79, 4800, null);
        AddLevel(80, 6000, null);
        AddLevel(81, 8000, null);
        AddLevel(82, 10000, null);
        AddLevel(83, 12000, null);
        AddLevel(84, 14000, null);
        AddLevel(85, 16000, null);
        AddLevel(86, 19000, null);
        AddLevel(87, 20000, null);
        AddLevel(88, 22000, null);
        AddLevel(89, 24000, null);
        AddLevel(90, 26000, null);
    }

    static void AddLevel(int level, int expRequired, Circuit unlocksCircuit) {
        _data.Add(new TeamLevelData(level, expRequired, unlocksCircuit));
    }

    /// <summary>
    /// level must be between 1 and 90, or the list index throws.
    /// </summary>
    public static TeamLevelData Get(int level) {
        return _data[level-1];
    }

    /// <summary>
    /// Sums the costs of levels 1 to level-1, for example level 3 gives 25 + 25 = 50 and level 1
    /// gives 0.
    /// </summary>
    public static int TotalExpRequiredForLevel(int level) {
        var ret = 0;
        for (var x = 1; x < level; x++) {
            ret += _data[x-1].ExpRequired;
        }
        return ret;
    }

    /// <summary>
    /// Subtracts each level's cost while the remainder covers it. For example 60 becomes 35, then
    /// 10, then stops at level 3, consistent with 50 ≤ 60 &lt; 75. Exactly 50 also gives level 3.
    /// Experience covering all 90 costs runs past the table and throws.
    /// </summary>
    public static int LevelForTotalExp(int totalExp) {
        var exp = totalExp;
        var i = 1;
        while (exp - _data[i-1].ExpRequired >= 0) {
            exp -= _data[i-1].ExpRequired;
            i++;
        }
        return i;
    }
}
