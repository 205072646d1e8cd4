/*
 * Read-only description of one opposing player in a stage, which CreatePlayerData turns into
 * PlayerData by adding its modifiers to the stage's base levels and placing it in the formation at
 * its slot.
 */
using UnityEngine;

public struct StagePlayer
{
	private Vector2 _posOffset;
	private int _expLevelModifier;
	private int _promotionLevelModifier;
    private int _position;
	private Character _character;

    public StagePlayer(Character character, int position, Vector2 posOffset, int expLevelModifier, int promotionLevelModifier)
    {
		_character = character;
        _position = position;
        _posOffset = posOffset;
        _expLevelModifier = expLevelModifier;
        _promotionLevelModifier = promotionLevelModifier;
    }

	public Vector2 PosOffset
	{
		get { return _posOffset; }
	}

	public int ExpLevelModifier
	{
		get { return _expLevelModifier; }
	}

	public int PromotionLevelModifier
	{
		get { return _promotionLevelModifier; }
	}

    public int Position
    {
        get { return _position; }
    }

	public Character Character
    {
        get { return _character; }
    }

	public PlayerData CreatePlayerData(TeamData team, FormationEnum formation, PromotionLevel promotionLevelBase, int expLevelBase)
	{
		// Example: base exp level 10 with modifier -2 gives 8; the promotion modifier is added to
		// the PromotionLevel enum value the same way.
		var playerData = PlayerData.Create(team, Character, promotionLevelBase + _promotionLevelModifier, expLevelBase + _expLevelModifier);
        playerData.PositionInFormation(formation, _position);
		return playerData;
    }
}
