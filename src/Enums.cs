/// <summary>
/// Game-wide enums. Inventory enums use fixed numeric ranges whose start, end and Max alias members
/// mark the bounds: gear covers 1000–1017, characters 5000–5007 and consumables 9010–9031, so the
/// ranges never overlap. Num* members close lists such as CityEnum and FormationEnum, so NumCities
/// is 9, which equals the count of real cities. The two formation enums number player positions,
/// with Bench after the on-field slots. The rest are plain state, result and option lists with
/// default values from zero.
/// </summary>
public enum CardPack {
    Bronze,
    Silver,
    Gold,
    Platinum
}

public enum Character {
    /// <summary>
    /// These aliases share values with real members, so Enum.ToString on 5000 may return any of the
    /// names that hold it.
    /// </summary>
    InventoryCharacterStart = 5000,
    RookieQB = 5000,
    OffenseStart = 5000,
    RookieRB = 5001,
    RookieWR = 5002,
    RookieOL = 5003,
    RookieOL2 = 5004,
    RookieOL3 = 5005,
    RookieTE = 5006,
    Grunt = 5007,
    OffenseEnd = 5007,
    Max = 5007
}

public enum CityEnum {
    C1_Wilmington,
    C1_Pittsburgh,
    C1_Providence,
    C1_Rochester,
    C1_Portland,
    C2_LasVegas,
    C2_Seattle,
    C2_SanJose,
    C2_LosAngeles,
    NumCities
}

public enum Consumable {
    InventoryConsumableStart = 9010,
    ExpBronze = 9010,
    ExpSilver = 9011,
    ExpGold = 9012,
    /// <summary>
    /// The values jump between groups: 9013–9020 and 9022–9030 are unused, so not every value in
    /// the range is a member.
    /// </summary>
    CashBronze = 9021,
    Ticket = 9031,
    Max = 9031
}

public enum CurrencyType {
    Real,
    Stamina,
    Gold,
    Cash,
    Gear,
    CharacterCard,
    Consumable
}

public enum DifficultyEnum {
    Normal,
    Elite
}

public enum DirectionContinueType {
    Stop,
    Continue,
    Auto
}

public enum EvadeType {
    SpinLeft,
    SpinRight,
    Swim
}

public enum Formation34_7 {
    DtWeakSide,
    Nt,
    DtStrongSide,
    CbWeakSide,
    LbStrongSide,
    CbStrongSide,
    SWeakSide,
    Bench
}

public enum FormationEnum {
    SingleBack_Seven,
    ThreeFour_Seven,
    NumFormations
}

public enum FormationSingleBack_7 {
    Lt,
    C,
    Rt,
    WrLeft,
    Te,
    Qb,
    Rb,
    Bench
}

public enum Gear {
    InventoryGearStart = 1000,
    ShoesBronze = 1000,
    BenchTrainingBronze = 1001,
    LadderDrillBronze = 1002,
    ThreeConeDrillBronze = 1003,
    CatchRepsBronze = 1004,
    PassingDrillBronze = 1005,
    SledPushBronze = 1006,
    TirePullBronze = 1007,
    Dash40YardsDrillBronze = 1008,
    ShoesSilver = 1009,
    BenchTrainingSilver = 1010,
    LadderDrillSilver = 1011,
    ThreeConeDrillSilver = 1012,
    CatchRepsSilver = 1013,
    PassingDrillSilver = 1014,
    SledPushSilver = 1015,
    TirePullSilver = 1016,
    Dash40YardsDrillSilver = 1017,
    Max = 1017,
    /// <summary>
    /// None is 0, outside the 1000–1017 range, so a default-initialised Gear reads as None.
    /// </summary>
    None = 0
}

public enum GearSlotState {
    Equipped,
    Equippable,
    Unequippable,
    Unequippable_LevelUnmet
}

public enum Goal {
    Win,
    WinBy7,
    WinBy14
}

public enum InputAction {
    HikeToQB,
    Throw,
    DragPlayerRoute,
    None
}

public enum InventoryItemTier {
    Bronze = 0,
    Silver = 1,
    Gold = 2,
    Platinum = 3,
    Max = 3
}

public enum InventoryItemType {
    Gear = 0,
    PlayerCard = 1,
    Consumable = 2,
    Max = 2,
    /// <summary>
    /// Any (3) is above Max (2), outside the range of real item types.
    /// </summary>
    Any = 3
}

public enum MapCameraFocusModeEnum {
    Initial,
    MoveRight,
    MoveLeft,
    Direct
}

public enum MessageBoxResult {
    OK
}

public enum PassOutcomeEnum {
    Interception,
    Deflected,
    Completion,
    Dropped
}

public enum PlayEndReasonEnum {
    Tackled,
    Incomplete,
    OutOfBounds,
    Touchdown
}

public enum PlayStageEnum {
    Timeout,
    PreLiningUp,
    LiningUp,
    LinedUp,
    InPlay,
    AfterPlay
}

public enum PlayerAbility {
    Agility,
    Strength,
    Speed
}

public enum PlayerTabsEnum {
    Skills,
    Stats,
    Gear,
    Position
}

public enum PlayingTeamEnum {
    Player1,
    Player2
}
