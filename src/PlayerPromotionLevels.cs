/*
 * Maps each inventory character and promotion level to six gear slots and derives ability boosts
 * from them. Register fills one character-level row of the fixed 8 x 12 x 6 table, and Get and
 * GetData read single slots. TotalBoost and EquipmentBoost sum gear boosts from those slots.
 * Validate checks that every row up to MaxPromotionLevel was filled, so it should run only after
 * all Register calls.
 */
using System;
using UnityEngine;

public static class PlayerPromotionLevels {
    /// <summary>
    /// Indexed [character - InventoryCharacterStart, (int)promotion level, slot]; entries start
    /// zero-initialized, and the checks below treat Gear.None as unfilled.
    /// </summary>
    private static Gear[,,] _data = new Gear[8,12,6];

    public static Color PromotionLevelColor(this PromotionLevel p) {
        // Each tier's three sub-levels share one color, and any other value throws.
        switch (p) {
            case PromotionLevel.Bronze:
                return ColorExtensions.Col(0xA38700);
            case PromotionLevel.Bronze2:
                return ColorExtensions.Col(0xA38700);
            case PromotionLevel.Bronze3:
                return ColorExtensions.Col(0xA38700);
            case PromotionLevel.Silver:
                return ColorExtensions.Col(0x8D8D8D);
            case PromotionLevel.Silver2:
                return ColorExtensions.Col(0x8D8D8D);
            case PromotionLevel.Silver3:
                return ColorExtensions.Col(0x8D8D8D);
            case PromotionLevel.Gold:
                return ColorExtensions.Col(0xFDCB74);
            case PromotionLevel.Gold2:
                return ColorExtensions.Col(0xFDCB74);
            case PromotionLevel.Gold3:
                return ColorExtensions.Col(0xFDCB74);
            case PromotionLevel.Platinum:
                return ColorExtensions.Col(0xDFDFDF);
            case PromotionLevel.Platinum2:
                return ColorExtensions.Col(0xDFDFDF);
            case PromotionLevel.Platinum3:
                return ColorExtensions.Col(0xDFDFDF);
            default:
                throw new Exception("unknown promotion level " + p);
        }
    }

    public static String PromotionLevelName(this PromotionLevel p) {
        switch (p) {
            case PromotionLevel.Bronze:
                return "Bronze";
            case PromotionLevel.Bronze2:
                return "Bronze 2";
            case PromotionLevel.Bronze3:
                return "Bronze 3";
            case PromotionLevel.Silver:
                return "Silver";
            case PromotionLevel.Silver2:
                return "Silver 2";
            case PromotionLevel.Silver3:
                return "Silver 3";
            case PromotionLevel.Gold:
                return "Gold";
            case PromotionLevel.Gold2:
                return "Gold 2";
            case PromotionLevel.Gold3:
                return "Gold 3";
            case PromotionLevel.Platinum:
                return "Platinum";
            case PromotionLevel.Platinum2:
                return "Platinum 2";
            case PromotionLevel.Platinum3:
                return "Platinum 3";
            default:
                throw new Exception("unknown promotion level " + p);
        }
    }

    public static PromotionLevel MaxPromotionLevel {
        // Validate requires every level from index 0 through this one to be registered for all
        // eight characters.
        get { return PromotionLevel.Bronze2; }
    }

    public static int SlotCount {
        get { return 6; }
    }

    public static void Register(Character character, PromotionLevel promotionLevel, Gear g0, Gear g1, Gear g2, Gear g3, Gear g4, Gear g5) {
        // Only slot 0 is checked, so a row counts as registered once its first gear is not
        // Gear.None.
        if (_data[(int)character - (int)Character.InventoryCharacterStart, (int) promotionLevel, 0] != Gear.None) {
            throw new UnityException("already registered promotion level for " + character + " " + promotionLevel);
        }
        int charInd = (int) character - (int)Character.InventoryCharacterStart;
        int plInd = (int) promotionLevel;
        _data[charInd, plInd, 0] = g0;
        _data[charInd, plInd, 1] = g1;
        _data[charInd, plInd, 2] = g2;
        _data[charInd, plInd, 3] = g3;
        _data[charInd, plInd, 4] = g4;
        _data[charInd, plInd, 5] = g5;
    }

    public static Gear Get(Character character, PromotionLevel promotionLevel, int slot) {
        // The character must lie within eight of InventoryCharacterStart, and the slot must be
        // within 0 to 5.
        return _data[(int)character - (int)Character.InventoryCharacterStart, (int)promotionLevel, slot];
    }

    public static GearItemData GetData(Character character, PromotionLevel promotionLevel, int slot) {
        return GearItems.Get(Get(character, promotionLevel, slot));
    }

    public static int TotalBoost(Character character, PromotionLevel promotionLevel, PlayerAbility ability) {
        int val = 0;
        // Sums all six slots of every level below promotionLevel, not including it, plus 2*i per
        // level; e.g. a level with value 2 adds the gear boosts of levels 0 and 1, plus 0 + 2.
        for (int i = 0; i < (int) promotionLevel; i++) {
            for (int slot = 0; slot < PlayerPromotionLevels.SlotCount; slot++) {
                val += GetData(character, (PromotionLevel) i, slot).Boost(ability);
            }
            val += i*2;
        }
        return val;
    }

    public static int EquipmentBoost(Character character, PromotionLevel promotionLevel, bool[] equipmentStatus, PlayerAbility ability) {
        int val = 0;
        // Counts only the current level's gear whose slot is marked equipped; equipmentStatus must
        // have no more than SlotCount entries.
        for (int slot = 0; slot < equipmentStatus.Length; slot++) {
            val += equipmentStatus[slot] ? GetData(character, promotionLevel, slot).Boost(ability) : 0;
        }
        return val;
    }

    /// <summary>
    /// Throws if any slot of any character up to MaxPromotionLevel is still Gear.None.
    /// </summary>
    public static void Validate() {
        // Eight matches the table's first dimension, one per inventory character.
        for (int ci = 0; ci < 8; ci++) {
            Character character = (Character)((int)Character.InventoryCharacterStart + ci);
            for (int pli = 0; pli <= (int)MaxPromotionLevel; pli++) {
                PromotionLevel promotionLevel = (PromotionLevel)pli;
                for (int slot = 0; slot < SlotCount; slot++) {
                    if (_data[ci, pli, slot] == Gear.None) {
                        // The message names the character and level but not the empty slot.
                        throw new UnityException("missing promotion level for " + character + " " + promotionLevel);
                    }
                }
            }
        }
    }
}
