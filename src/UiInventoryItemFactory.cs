/*
 * Holds the scene's item sprites and tier colors and exposes them through the static Inst. On
 * Awake it registers gear icons, character portraits and consumable icons with their static
 * registries. In edit mode it repeats that every frame, so Inst and the registries are filled
 * while editing. The static Create methods, TierColor and PromotionLevelColor all read Inst, so
 * they need a live instance that has already run Awake, or Update when outside play mode.
 */
using UnityEngine;
using UnityEngine.UI;

using UniRx;

[ExecuteInEditMode]
public class UiInventoryItemFactory : MonoBehaviour
{
    /// <summary>
    /// The setter is private, so only Awake and the edit-mode Update can assign it.
    /// </summary>
    public static UiInventoryItemFactory Inst { get; private set; }

    [SerializeField]
    private Sprite Shoes;

    [SerializeField]
    private Sprite BenchTraining;

    [SerializeField]
    private Sprite LadderDrill;

    [SerializeField]
    private Sprite ThreeConeDrill;

    [SerializeField]
    private Sprite CatchReps;

    [SerializeField]
    private Sprite PassingDrill;

    [SerializeField]
    private Sprite SledPush;

    [SerializeField]
    private Sprite TirePull;

    [SerializeField]
    private Sprite Dash40YardsDrill;

    [SerializeField]
    private Sprite RookieQB;

    [SerializeField]
    private Sprite RookieRB;

    [SerializeField]
    private Sprite RookieWR;

    [SerializeField]
    private Sprite RookieOL;
    [SerializeField]
    private Sprite RookieOL2;
    [SerializeField]
    private Sprite RookieOL3;

    [SerializeField]
    private Sprite RookieTE;

    [SerializeField]
    private Sprite Grunt;

    [SerializeField]
    private Sprite TrainingD;

    [SerializeField]
    private Sprite ExpBronze;

    [SerializeField]
    private Sprite CashBronze;

    [SerializeField]
    private Sprite Ticket;

    /// <summary>
    /// Each tier color defaults to white until it is set in the inspector.
    /// </summary>
    [SerializeField] 
    private Color _bronzeColor = Color.white;

    [SerializeField] 
    private Color _silverColor = Color.white;

    [SerializeField]
    private Color _goldColor = Color.white;

    [SerializeField] 
    private Color _platinumColor = Color.white;

    [SerializeField]
    private UiInventoryItem _inventoryItemPrefab;
    
    void Awake()
    {
        // In play mode a second instance destroys its own GameObject, and the first one is kept
        // across scene loads. In edit mode every instance takes over Inst.
        if (Inst != null && Inst != this && Application.isPlaying)
        {
            Destroy(gameObject);
        
        }
        else
        {
            Inst = this;
            if (Application.isPlaying) DontDestroyOnLoad(gameObject);
        }

        // RegisterIcons runs in both branches of the check above.
        RegisterIcons();
    }

    private void RegisterIcons()
    {
        // Bronze and silver gear of the same kind share one sprite, e.g. ShoesBronze and
        // ShoesSilver both use Shoes.
        GearItems.RegisterIcon(Gear.ShoesBronze, Shoes);
        GearItems.RegisterIcon(Gear.BenchTrainingBronze, BenchTraining);
        GearItems.RegisterIcon(Gear.LadderDrillBronze, LadderDrill);
        GearItems.RegisterIcon(Gear.ThreeConeDrillBronze, ThreeConeDrill);
        GearItems.RegisterIcon(Gear.CatchRepsBronze, CatchReps);
        GearItems.RegisterIcon(Gear.PassingDrillBronze, PassingDrill);
        GearItems.RegisterIcon(Gear.SledPushBronze, SledPush);
        GearItems.RegisterIcon(Gear.TirePullBronze, TirePull);
        GearItems.RegisterIcon(Gear.Dash40YardsDrillBronze, Dash40YardsDrill);

        GearItems.RegisterIcon(Gear.ShoesSilver, Shoes);
        GearItems.RegisterIcon(Gear.BenchTrainingSilver, BenchTraining);
        GearItems.RegisterIcon(Gear.LadderDrillSilver, LadderDrill);
        GearItems.RegisterIcon(Gear.ThreeConeDrillSilver, ThreeConeDrill);
        GearItems.RegisterIcon(Gear.CatchRepsSilver, CatchReps);
        GearItems.RegisterIcon(Gear.PassingDrillSilver, PassingDrill);
        GearItems.RegisterIcon(Gear.SledPushSilver, SledPush);
        GearItems.RegisterIcon(Gear.TirePullSilver, TirePull);
        GearItems.RegisterIcon(Gear.Dash40YardsDrillSilver, Dash40YardsDrill);

        // AssertAllSpritesRegistered is called after each group's registrations, so any new entry
        // for a group must come before that group's call.
        GearItems.AssertAllSpritesRegistered();

        Characters.RegisterPortrait(Character.RookieQB, RookieQB);
        Characters.RegisterPortrait(Character.RookieRB, RookieRB);
        Characters.RegisterPortrait(Character.RookieWR, RookieWR);
        Characters.RegisterPortrait(Character.RookieOL, RookieOL);
        Characters.RegisterPortrait(Character.RookieOL2, RookieOL2);
        Characters.RegisterPortrait(Character.RookieOL3, RookieOL3);
        Characters.RegisterPortrait(Character.RookieTE, RookieTE);
        Characters.RegisterPortrait(Character.Grunt, Grunt);
        Characters.AssertAllSpritesRegistered();


        ConsumableItems.RegisterIcon(Consumable.ExpBronze, ExpBronze);
        // All three Exp tiers use the ExpBronze sprite.
        ConsumableItems.RegisterIcon(Consumable.ExpSilver, ExpBronze);
        ConsumableItems.RegisterIcon(Consumable.ExpGold, ExpBronze);
        ConsumableItems.RegisterIcon(Consumable.CashBronze, CashBronze);
        ConsumableItems.RegisterIcon(Consumable.Ticket, Ticket);
        ConsumableItems.AssertAllSpritesRegistered();
    }

    void Update()
    {
        if (Application.isPlaying) return;

        // Reassigning Inst and re-registering every edit-mode frame keeps edit-mode callers such
        // as UiInventoryItem.Refresh able to reach TierColor.
        Inst = this;
        RegisterIcons();
    }

    public static UiInventoryItem Create(InventoryItem card, int quantity)
    {
        // The copy is created with no parent. Callers have to place it in their own hierarchy.
        var inventoryItem = Instantiate(Inst._inventoryItemPrefab);

        // The default clickable value is false, so Refresh disables the slot's button.
        inventoryItem.Set(card, quantity);

        return inventoryItem;
    }

    public static UiInventoryItem CreateClickable(InventoryItem card, int quantity)
    {
        var inventoryItem = Instantiate(Inst._inventoryItemPrefab);

        // Passing true enables the slot's button, which then raises the item's click event.
        inventoryItem.Set(card, quantity, true);

        return inventoryItem;
    }

    public static Color TierColor(InventoryItemTier tier, bool active = true)
    {
        // Unity's Color times float scales all four channels. For example, inactive bronze (1,
        // 0.5, 0, 1) becomes (0.4, 0.2, 0, 0.4) before A(1) is applied.
        var alpha = active ? 1f : 0.4f;
        
        if (tier == InventoryItemTier.Bronze)
        {
            return (Inst._bronzeColor * alpha).A(1);
        }
        if (tier == InventoryItemTier.Silver)
        {
            return (Inst._silverColor * alpha).A(1);
        }
        if (tier == InventoryItemTier.Gold)
        {
            return (Inst._goldColor * alpha).A(1);
        }
        if (tier == InventoryItemTier.Platinum)
        {
            return (Inst._platinumColor * alpha).A(1);
        }

        // A tier outside the four listed values throws instead of falling back to a color.
        throw new UnityException("unknown tier: " + tier);
    }

    public static Color PromotionLevelColor(PromotionLevel level, bool active = true)
    {
        var alpha = active ? 1f : 0.4f;
        // Each metal covers three sublevels, e.g. Gold, Gold2 and Gold3 all map to _goldColor. Any
        // other level throws.
        switch (level)
        {
            case PromotionLevel.Bronze:
            case PromotionLevel.Bronze2:
            case PromotionLevel.Bronze3:
                return (Inst._bronzeColor * alpha).A(1);
            case PromotionLevel.Silver:
            case PromotionLevel.Silver2:
            case PromotionLevel.Silver3:
                return (Inst._silverColor * alpha).A(1);
            case PromotionLevel.Gold:
            case PromotionLevel.Gold2:
            case PromotionLevel.Gold3:
                return (Inst._goldColor * alpha).A(1);
            case PromotionLevel.Platinum:
            case PromotionLevel.Platinum2:
            case PromotionLevel.Platinum3:
                return (Inst._platinumColor * alpha).A(1);
            default:
                throw new UnityException("unknown promotion level color for " + level);
        }
    }
}
