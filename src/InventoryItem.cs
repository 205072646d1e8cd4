/*
 * Wraps a single loot id whose numeric range decides whether it is gear, a consumable or a
 * character card. Type compares the id against each enum's start-to-Max range and throws when none
 * match. Every descriptive property switches on Type and reads the matching data table, so an
 * out-of-range id throws from any of them. Equality compares only the id, and the static factories
 * draw a random id from one range.
 */
using UnityEngine;
using System;

public struct InventoryItem : IEquatable<InventoryItem> {
  /// <summary>
  /// Set by the enum-casting constructors without a range check; only FromLootId validates on
  /// creation.
  /// </summary>
  private int _lootId;

  public InventoryItem(Gear g) {
    _lootId = (int)g;
  }
  public InventoryItem(Consumable c) {
    _lootId = (int)c;
  }
  public InventoryItem(Character c) {
    _lootId = (int)c;
  }

  public int LootId {
    get {
      return _lootId;
    }
  }

  /// <summary>
  /// Evaluating Type is the validation: an id outside all three ranges throws inside Type with the
  /// invalid-id message before the switch can reach its default.
  /// </summary>
  public static InventoryItem FromLootId(int id) {
    var item = new InventoryItem();
    item._lootId = id;
    switch (item.Type) {
      case InventoryItemType.Gear:
      case InventoryItemType.Consumable:
      case InventoryItemType.PlayerCard:
        return item;
      default:
        throw new UnityException("unknown type");
    }
  }

  /// <summary>
  /// Two items are equal whenever their loot ids match, whatever their constructor.
  /// </summary>
  public bool Equals(InventoryItem other) {
    return _lootId == other._lootId;
  }

  /// <summary>
  /// Ranges are tested in the order gear, consumable, character, and both ends are inclusive.
  /// Example: an id equal to Gear.Max is gear, while Gear.Max + 1 moves on to the consumable test.
  /// </summary>
  public InventoryItemType Type {
    get {
      if (_lootId >= (int)Gear.InventoryGearStart &&
        _lootId <= (int)Gear.Max) {
        return InventoryItemType.Gear;
      }
      if (_lootId >= (int)Consumable.InventoryConsumableStart &&
        _lootId <= (int)Consumable.Max) {
        return InventoryItemType.Consumable;
      }
      if (_lootId >= (int)Character.InventoryCharacterStart &&
        _lootId <= (int)Character.Max) {
        return InventoryItemType.PlayerCard;
      }
      throw new UnityException("invalid loot Id: " + _lootId);
    }
  }

  /// <summary>
  /// Consumables map to Gold, while gear and cards each map to their own currency.
  /// </summary>
  public CurrencyType CurrencyType {
    get {
      switch (Type) {
        case InventoryItemType.Gear:
          return CurrencyType.Gear;
        case InventoryItemType.Consumable:
          return CurrencyType.Gold;
        case InventoryItemType.PlayerCard:
          return CurrencyType.CharacterCard;
        default:
          throw new UnityException("invalid currency type for: " + Type);
      }
    }
  }

  /// <summary>
  /// Each typed accessor throws on a type mismatch, so the matching data property throws for items
  /// of the other kinds.
  /// </summary>
  public Gear Gear {
    get {
      if (Type != InventoryItemType.Gear) { throw new UnityException("loot is not gear"); }
      return (Gear)_lootId;
    }
  }
  public GearItemData GearData {
    get {
      return GearItems.Get(Gear);
    }
  }
  
  public Character PlayerCard {
    get {
      if (Type != InventoryItemType.PlayerCard) { throw new UnityException("loot is not PlayerCard"); }
      return (Character)_lootId;
    }
  }
  public CharacterData PlayerCardData {
    get {
      return Characters.Get(PlayerCard);
    }
  }
  
  public Consumable Consumable {
    get {
      if (Type != InventoryItemType.Consumable) { throw new UnityException("loot is not Consumable"); }
      return (Consumable)_lootId;
    }
  }
  public ConsumableItemData ConsumableData {
    get {
      return ConsumableItems.Get(Consumable);
    }
  }

  public string Name {
    get {
      switch (Type) {
        case InventoryItemType.Gear: return GearData.Name;
        case InventoryItemType.Consumable: return ConsumableData.Name;
        case InventoryItemType.PlayerCard: return PlayerCardData.Name;
        default: throw new UnityException("invalid type: " + Type);
      }
    }
  }

  public string Description {
    get {
      switch (Type) {
        case InventoryItemType.Gear: return GearData.Description;
        case InventoryItemType.Consumable: return ConsumableData.Description;
        case InventoryItemType.PlayerCard: return PlayerCardData.CardDescription;
        default: throw new UnityException("invalid type: " + Type);
      }
    }
  }

  public Sprite Icon {
    get {
      switch (Type) {
        case InventoryItemType.Gear: return GearData.Icon;
        case InventoryItemType.Consumable: return ConsumableData.Icon;
        case InventoryItemType.PlayerCard: return PlayerCardData.Portrait;
        default: throw new UnityException("invalid type: " + Type);
      }
    }
  }

  public int Worth {
    get {
      switch (Type) {
        case InventoryItemType.Gear: return GearData.Worth;
        case InventoryItemType.Consumable: return ConsumableData.Worth;
        case InventoryItemType.PlayerCard: return PlayerCardData.CardWorth;
        default: throw new UnityException("invalid type: " + Type);
      }
    }
  }
  
  public InventoryItemTier Tier {
    get {
      switch (Type) {
        case InventoryItemType.Gear: return GearData.Tier;
        case InventoryItemType.Consumable: return ConsumableData.Tier;
        // Character cards take no tier from their data and are always Silver.
        case InventoryItemType.PlayerCard: return InventoryItemTier.Silver;
        default: throw new UnityException("invalid type: " + Type);
      }

    }
  }

  public static InventoryItem CreateGear() {
    // The int overload of Random.Range excludes its upper bound, hence Max + 1. Example: start 10
    // and Max 12 give 10, 11 or 12 with equal odds.
    return new InventoryItem((Gear) UnityEngine.Random.Range((int) Gear.InventoryGearStart, (int) Gear.Max + 1));
  }

  public static InventoryItem CreateCharacter() {
    return new InventoryItem((Character) UnityEngine.Random.Range((int) Character.InventoryCharacterStart, (int) Character.Max + 1));
  }

  public static InventoryItem CreateOffensePlayer() {
      // Draws from the same full character range as CreateCharacter.
      return new InventoryItem((Character) UnityEngine.Random.Range((int) Character.InventoryCharacterStart, (int) Character.Max + 1)); 
  }

  public static InventoryItem CreateConsumable() {
    return new InventoryItem((Consumable) UnityEngine.Random.Range((int) Consumable.InventoryConsumableStart, (int) Consumable.Max + 1));
  }

}
