/*
 * Value payloads describing a block: the other player, whether it was a critical strike, and which
 * evade was used.
 */
using UnityEngine;

public struct PlayerBlockInfo
{
    public Player Other { get; set; }
    public bool IsCritStrike { get; set; }
}

public struct PlayerGotBlockedEvadeInfo
{
    public Player Other { get; set; }
    public EvadeType EvadeType { get; set; }
}
