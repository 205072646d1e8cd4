/*
 * Enums for AI play: a player's committed strategy, the task it runs on a play, and its position
 * category.
 */
using UnityEngine;

public enum AiStrategy {
    UnCommitted = 0,

    RunBlock = 1,
    StopCatch = 2,

    TackleReceiver = 3,
    InterceptionReturn = 4,

    TackleCommittedRunner = 5
}

public enum PlayerAiTask {
    CatchBall = 0,
    ManCoverReceiver = 1,
    ManSpyRunner = 2,
    ManPursue = 3,
    ManCoverRecieverZone = 4,
    RunBlock = 5,
    PassRush = 6,
    RushInLaneContainLeft = 7,
    RushInLaneContainRight = 8,
    InterceptionReturn = 9
}

public enum PlayerCategory {
    Quarterback = 0,

    /// <summary>
    /// OffenseStart and OffenseEnd alias Quarterback and OffensiveLine, bounding offense categories
    /// 0–4; Any (5) lies outside.
    /// </summary>
    OffenseStart = 0,

    RunningBack = 1,
    WideReceiver = 2,
    TightEnd = 3,
    OffensiveLine = 4,
    OffenseEnd = 4,

    Any = 5
}
