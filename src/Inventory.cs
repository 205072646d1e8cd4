/*
 * Keeps a count per loot id in a sorted dictionary and publishes every change through an
 * observable. Both Add and Remove reduce an item to its LootId, change the count, and only then
 * emit the item on OnItemQuantityChanged, so subscribers see the state after each change. Whole
 * inventories can be merged or subtracted entry by entry, sampled into a random drop, and turned
 * into or rebuilt from a list of Id/Quantity dictionaries. The typed Contains, Remove and Quantity
 * overloads all wrap their argument in an InventoryItem first.
 */
using Random = UnityEngine.Random;
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;

public class Inventory {
  /// <summary>
  /// Key is the LootId and value the count held; Remove deletes an entry whose count reaches zero.
  /// </summary>
  private SortedDictionary<int, int> _items = new SortedDictionary<int, int>(new InventoryItemComparer());

  public Inventory() {}

  /// <summary>
  /// Copies by replaying Add, so each entry is re-resolved through FromLootId and an unknown id
  /// throws here.
  /// </summary>
  public Inventory(Inventory other) {
    Add(other);
  }

  public void Clear() {
    _items.Clear();
  }

  /// <summary>
  /// Every item yielded by IndividualItems gets its own roll, so a drop can hold part of a stack;
  /// Random.value can equal 1.0, so the default chance of 1.0 keeps every item.
  /// </summary>
  public Inventory CreateDrop(float itemChance = 1.0f) {
    var inv = new Inventory();
    foreach (var i in IndividualItems) {
      if (Random.value <= itemChance) {
        inv.Add(i);
      }
    }
    return inv;
  }

  public List<Dictionary<string, object>> Serialize() {
    return _items.Select(item => {
      var args = new Dictionary<string, object>();
      args.Add("Id", item.Key);
      args.Add("Quantity", item.Value);
      return args;
    }).ToList();
  }

  public static Inventory Deserialize(List<Dictionary<string, object>> items) {
    // Stored numbers must be boxed longs, since unboxing with (long) throws for any other boxed
    // type; a repeated Id makes ToDictionary throw.
    var deserialisedItems = items.ToDictionary(item => (int) (long) item["Id"], item => (int) (long) item["Quantity"]);
    // Ordered by InventoryItemComparer, as a new Inventory is; loaded ids are not checked against
    // the known item ranges.
    return new Inventory{_items = new SortedDictionary<int, int>(deserialisedItems, new InventoryItemComparer())};
  }

  private Subject<InventoryItem> _onItemQuantityChanged = new Subject<InventoryItem>();
  public IObservable<InventoryItem> OnItemQuantityChanged {
    get {
      return _onItemQuantityChanged;
    }
  }

  /// <summary>
  /// Emits one notification per merged entry rather than per unit, and returns this so calls can be
  /// chained.
  /// </summary>
  public Inventory Add(Inventory other) {
    foreach (var item in other._items) {
      Add(InventoryItem.FromLootId(item.Key), item.Value);
    }
    return this;
  }

  public void Add(InventoryItem item, int quantity = 1) {
    if (_items.ContainsKey(item.LootId)) {
      _items[item.LootId] += quantity;
    } else {
      _items[item.LootId] = quantity;
    }
    _onItemQuantityChanged.OnNext(item);
  }

  /// <summary>
  /// Entries are removed one at a time, so if a later entry throws, the earlier ones stay removed.
  /// </summary>
  public void Remove(Inventory other) {
    foreach (var item in other._items) {
      Remove(InventoryItem.FromLootId(item.Key), item.Value);
    }
  }

  /// <summary>
  /// Both checks run before anything changes, so a failed call leaves the count untouched and emits
  /// nothing. Example: holding 2, removing 2 drops the entry, while removing 3 throws.
  /// </summary>
  public void Remove(InventoryItem item, int quantity = 1) {
    if (quantity <= 0) {
      throw new UnityException("Unable to remove " + quantity + " items of " + item.Name);
    }
    if (!_items.ContainsKey(item.LootId) || _items[item.LootId] < quantity) {
      throw new UnityException("Unable to remove " + quantity + " not enough items (" + (_items.ContainsKey(item.LootId) ? _items[item.LootId] : 0) + ") of " + item.Name);
    }
    _items[item.LootId] -= quantity;
    if (_items[item.LootId] == 0) {
      _items.Remove(item.LootId);
    }
    _onItemQuantityChanged.OnNext(item);
  }


  public bool Contains(Gear g) {
    return Contains(new InventoryItem(g));
  }
  public void Remove(Gear gear, int quantity = 1) {
    Remove(new InventoryItem(gear), quantity);
  }
  public int Quantity(Gear gear) {
    return Quantity(new InventoryItem(gear));
  }

  public bool Contains(Consumable consumable) {
    return Contains(new InventoryItem(consumable));
  }
  public void Remove(Consumable consumable, int quantity = 1) {
    Remove(new InventoryItem(consumable), quantity);
  }
  public int Quantity(Consumable consumable) {
    return Quantity(new InventoryItem(consumable));
  }

  public bool Contains(Character character) {
    return Contains(new InventoryItem(character));
  }
  public void Remove(Character character, int quantity = 1) {
    Remove(new InventoryItem(character), quantity);
  }
  public int TotalQuantity {
    get {
      return _items.Values.Sum();
    }
  }

  public int Quantity(Character character) {
    return Quantity(new InventoryItem(character));
  }

  public bool Contains(InventoryItem item) {
    return _items.Any(i => i.Key == item.LootId);
  }
  /// <summary>
  /// Returns 0 for an absent item, since summing an empty selection gives 0.
  /// </summary>
  public int Quantity(InventoryItem item) {
    return _items.Where(i => i.Key == item.LootId).Sum(i => i.Value);
  }

  public IEnumerable<InventoryItemAndQuantity> Items {
    get {
      return _items.Select(item => {
        return new InventoryItemAndQuantity(InventoryItem.FromLootId(item.Key), item.Value);
      });
    }
  }

  public IEnumerable<InventoryItem> IndividualItems {
    get {
      return _items.SelectMany(item => InventoryItem.FromLootId(item.Key).Repeat(item.Value));
    }
  }

}
