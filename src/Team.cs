/*
 * Represents one side of a match, and the two instances register in a static two-slot array that
 * the static accessors read. Home and away are fixed slots, while Offense, Defense and
 * WithPosession pick a slot by flag. Start reads the launch stage, picks team data and colors,
 * sets up loot inventories and subscribes to play stage changes. PreLiningUp destroys the players,
 * LiningUp builds the formation at the line of scrimmage, and InPlay saves routes for the next
 * lineup. Drive results build the score list sent to OnScoreChanged, and loot moves from remaining
 * to field to acquired.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Team : MonoBehaviour
{
    public event Action OnLootAcquired;
    /// <summary>
    /// Layer numbers are chosen per side by _teamEnum: layer and layerMask use HOME or AWAY, and
    /// each collider-role property picks its home or away layer.
    /// </summary>
    static int HOME_LAYER = 9;
    static int AWAY_LAYER = 10;
    static int SAME_TEAM_HOME_COLLIDER_LAYER = 11;
    static int SAME_TEAM_AWAY_COLLIDER_LAYER = 12;
    static int OPPOSING_TEAM_HOME_COLLIDER_LAYER = 13;
    static int OPPOSING_TEAM_AWAY_COLLIDER_LAYER = 14;
    static int HIT_TRIGGER_HOME_COLLIDER_LAYER = 15;
    static int HIT_TRIGGER_AWAY_COLLIDER_LAYER = 16;

    Stage _stage;

    [SerializeField]
    Player _playerPrefab;
    [SerializeField]
    Team _opponent;
    [SerializeField]
    RectTransform _fieldUi;

    /// <summary>
    /// The slot index is (int)TeamEnum, filled in Awake. Each, home, away, Offense, Defense and the
    /// possession accessors read slots 0 and 1 directly, so both teams must have awoken before any
    /// of them is used.
    /// </summary>
    static Team[] _Teams = new Team[2];

    /// <summary>
    /// Loot moves one way: _lootRemaining comes from the stage loot drop, units move to
    /// _lootOnField in SpawnLootForTouchdown, and then to _lootAcquired in AcquireFieldLoot.
    /// </summary>
    Inventory _lootAcquired;
    Inventory _lootRemaining;
    Inventory _lootOnField;
    Inventory _lootForFirstWin;

    static string RandomTeamName() {
        var names = new []{
            "Lizards",
            "Dinosaurs",
            "Jesters",
            "Squid",
            "Cheetahs",
            "House Cats",
            "Hammers",
            "Ants",
            "Martians",
            "Earthlings",
            "Fossas",
        };
        // The int overload of Random.Range excludes the upper bound, so the index stays within 0
        // to Length-1.
        return names[UnityEngine.Random.Range(0,names.Length)];
    }

    public AiPlayDirector AiPlayDirector {get;private set;}

    /// <summary>
    /// Moves a single unit of the item from the field inventory to the acquired one, then notifies
    /// listeners; AcquiredLootCount reflects it right away.
    /// </summary>
    public void AcquireFieldLoot(InventoryItem item) {
        _lootOnField.Remove(item, 1);
        _lootAcquired.Add(item, 1);
        if (OnLootAcquired != null) {
            OnLootAcquired();
        }
    }

    public int AcquiredLootCount {
        get {
            return _lootAcquired.TotalQuantity;
        }
    }

    public Inventory LootAcquired {
        get {
            return _lootAcquired;
        }
    }

    public Team Opponent {
        get {
            return _opponent;
        }
    }

    FormationEnum _formation;
    public FormationEnum Formation {
        get {
            return _formation;
        }
    }

    /// <summary>
    /// Calls f on home first, then on away.
    /// </summary>
    public static void Each(Action<Team> f) {
        f(_Teams[0]);
        f(_Teams[1]);
    }

    public static IEnumerable<Team> All {
        get {
            return _Teams;
        }
    }

    public static Team home {
        get {
            return _Teams[0];
        }
    }
    public static Team away {
        get {
            return _Teams[1];
        }
    }

    /// <summary>
    /// Lazily yields home players, then away players. A List changed by ClearPlayers or
    /// InstantiateFormation during the iteration makes the enumeration throw.
    /// </summary>
    public static IEnumerable<Player> AllPlayers {
        get {
            foreach (var t in _Teams) {
                foreach (var p in t.Players) {
                    yield return p;
                }
            }
        }
    }

    /// <summary>
    /// Only slot 0's flag is checked, so this relies on setOffense keeping the two flags opposite.
    /// </summary>
    public static Team Offense {
        get {
            return _Teams[0].IsOffense ? _Teams[0] : _Teams[1];
        }
    }

    public static Team Defense {
        get {
            return _Teams[0].IsOffense ? _Teams[1] : _Teams[0];
        }
    }

    public static Team WithPosession {
        get {
            return _Teams[0].HasPosession ? _Teams[0] : _Teams[1];
        }
    }

    public static Team WithoutPosession {
        get {
            return _Teams[0].HasPosession ? _Teams[1] : _Teams[0];
        }
    }

    public static Team Get(TeamEnum t) {
        return _Teams[(int)t];
    }

    /// <summary>
    /// Gives home +1 when t is home, otherwise -1, and away the negation, so the two directions are
    /// always opposite. For example, passing away gives home -1 and away +1.
    /// </summary>
    public static void SetTeamWithPositiveDirection(Team t) {
        _Teams[0].Direction = _Teams[0] == t ? 1 : -1;
        _Teams[1].Direction = -_Teams[0].Direction;
    }

    [SerializeField]
    Material _material;
    [SerializeField]
    TeamEnum _teamEnum;

    public bool HasPosession {
        get {
            return _hasPosession;
        }
        // Writing one side also writes the negation into _opponent, so setting home true makes
        // away false as long as _opponent points at the other team.
        set {
            _hasPosession = value;
            _opponent._hasPosession = !value;
        }
    }
    bool _hasPosession;

    /// <summary>
    /// Returns the home or away layer number for this collider role, chosen by _teamEnum; the two
    /// properties below follow the same pattern.
    /// </summary>
    public int SameTeamCollidingLayer {
        get {
            return _teamEnum == TeamEnum.Home ? SAME_TEAM_HOME_COLLIDER_LAYER : SAME_TEAM_AWAY_COLLIDER_LAYER;
        }
    }

    public int OpposingTeamCollidingLayer {
        get {
            return _teamEnum == TeamEnum.Home ? OPPOSING_TEAM_HOME_COLLIDER_LAYER : OPPOSING_TEAM_AWAY_COLLIDER_LAYER;
        }
    }

    public int HitTriggerCollidingLayer {
        get {
            return _teamEnum == TeamEnum.Home ? HIT_TRIGGER_HOME_COLLIDER_LAYER : HIT_TRIGGER_AWAY_COLLIDER_LAYER;
        }
    }

    /// <summary>
    /// Goes through Player(PlayerCategory), which returns null when no player has that category, so
    /// the .Ai access then throws.
    /// </summary>
    public AiPlayer AI(PlayerCategory playerCategory) {
        return Player(playerCategory).Ai;
    }

    /// <summary>
    /// After ClearPlayers empties the list, this index throws until the next formation is built.
    /// </summary>
    public Player PlayerFirst {
        get {
            return _players[0];
        }
    }

    public AiPlayer AI(Formation34_7 position) {
        return Player(position).Ai;
    }

    /// <summary>
    /// The position enum value indexes _positionToPlayer, which InstantiateFormation sizes to the
    /// formation's slot count. A null entry means the slot had no player data, and a mismatched
    /// formation throws UnityException.
    /// </summary>
    public bool HasPlayer(Formation34_7 position) {
        if (_formation != FormationEnum.ThreeFour_Seven) {
            throw new UnityException($"team {TeamData.Name} is in {_formation}, not in {FormationEnum.ThreeFour_Seven}");
        }
        return _positionToPlayer[(int)position] != null;
    }
    public Player Player(Formation34_7 position) {
        if (_formation != FormationEnum.ThreeFour_Seven) {
            throw new UnityException($"team {TeamData.Name} is in {_formation}, not in {FormationEnum.ThreeFour_Seven}");
        }
        return _positionToPlayer[(int)position];
    }


    /// <summary>
    /// Same lookup as the 3-4 overload, but guarded by the SingleBack formation.
    /// </summary>
    public Player Player(FormationSingleBack_7 position) {
        if (_formation != FormationEnum.SingleBack_Seven) {
            throw new UnityException($"team {TeamData.Name} is in {_formation}, not in {FormationEnum.SingleBack_Seven}");
        }
        return _positionToPlayer[(int)position];
    }

    /// <summary>
    /// Scans in instantiation order and returns the first match, or null.
    /// </summary>
    public Player Player(PlayerCategory playerCategory) {
        foreach (var p in _players) {
            if (p.PlayerCategory == playerCategory) {
                return p;
            }
        }
        return null;
    }

    /// <summary>
    /// Holds one entry per finished drive, true for a success. Subscribers receive this same list
    /// instance, so it keeps reflecting later additions.
    /// </summary>
    List<bool> _drives = new List<bool>();
    Subject<List<bool>> _onScoreChanged = new Subject<List<bool>>();
    public List<bool> Drives {
        get {
            return _drives;
        }
    }
    public IObservable<List<bool>> OnScoreChanged {
        get {
            return _onScoreChanged;
        }
    }

    /// <summary>
    /// Appends and notifies; FailedDrives and SuccessfulDrives are counted from the list.
    /// </summary>
    public void RecordDriveFailed() {
        _drives.Add(false);
        _onScoreChanged.OnNext(_drives);
    }

    public void RecordDriveSuccess() {
        _drives.Add(true);
        _onScoreChanged.OnNext(_drives);
    }

    /// <summary>
    /// Sets both flags independently; if t is neither team, both become false.
    /// </summary>
    public static void setOffense(Team t) {
        _Teams[0].IsOffense = _Teams[0] == t;
        _Teams[1].IsOffense = _Teams[1] == t;
    }

    public int layer {
        get {
            return _teamEnum == TeamEnum.Away ? AWAY_LAYER : HOME_LAYER;
        }
    }

    /// <summary>
    /// Single-bit mask for the side's layer, for example away gives 1&lt;&lt;10 = 1024;
    /// layerMaskInv sets every other bit.
    /// </summary>
    public int layerMask {
        get {
            return _teamEnum == TeamEnum.Away ? (1 << AWAY_LAYER) : (1 << HOME_LAYER);
        }
    }

    public int layerMaskInv {
        get {
            return ~layerMask;
        }
    }

    public TeamData TeamData {get;private set;}
    
    /// <summary>
    /// User 1's side takes the selected team's colors and the other side takes the stage's; Color2
    /// and Color3 follow the same rule.
    /// </summary>
    public Color Color1 {
        get {
            return _stage.User1HomeAway == _teamEnum ? TeamManager.Selected.Color1 : _stage.Color1;
        }
    }

    public Color Color2 {
        get {
            return _stage.User1HomeAway == _teamEnum ? TeamManager.Selected.Color2 : _stage.Color2;
        }
    }

    public Color Color3 {
        get {
            return _stage.User1HomeAway == _teamEnum ? TeamManager.Selected.Color3 : _stage.Color3;
        }
    }

    public void Awake() {
        AiPlayDirector = GetComponent<AiPlayDirector>();
        // A second Team with the same _teamEnum would overwrite this slot.
        _Teams[(int)_teamEnum] = this;
    }

    public void Start() {
        // _stage has to be assigned first, because the AI check and Color1 to Color3 below
        // dereference it.
        _stage = MatchLaunchParams.Inst.Stage;
        // AI runs for this side only when the match type marks the side's controller as Ai.
        AiPlayDirector.enabled = UserType.Ai == (_teamEnum == _stage.User1HomeAway ? _stage.MatchType.User1Type : _stage.MatchType.User2Type);

        if (_stage.User1HomeAway == _teamEnum) {
            TeamData = TeamManager.Selected;
        } else {
            TeamData = _stage.CreateTeamData();
        }
        // Writes the three team colors into this side's material; InstantiateFormation hands it,
        // along with the opponent's material, to every player.
        _material.SetColor("_GreenColor", Color1);
        _material.SetColor("_RedColor", Color2);
        _material.SetColor("_BlueColor", Color3);

        _lootAcquired = new Inventory();
        _lootOnField = new Inventory();
        // The loot drop receives true when the selected team has not yet won this stage.
        var userWon = TeamManager.Selected.HasWon(MatchLaunchParams.Inst.Stage);
        var lootDrop = MatchLaunchParams.Inst.Stage.CreateLootDrop(!userWon);
        _lootForFirstWin = lootDrop.FirstWinningTdItems;
        _lootRemaining = lootDrop.Items;

        // AddTo(this) ties the subscription to this component's GameObject, so it is disposed when
        // that is destroyed.
        Match.Inst.OnPlayStageChange
            .Subscribe(OnPlayStageChange)
            .AddTo(this);
    }

    public int FailedDrives {
        get {
            return _drives.Count(d => !d);
        }
    }
    public int FailedDrivesAllowed {
        get {
            return 1;
        }
    }

    public int SuccessfulDrivesRequired {
        get {
            return MatchLaunchParams.Inst.Stage.MatchType.TouchdownsRequiredForWin;
        }
    }

    public int SuccessfulDrives {
        get {
            return _drives.Count(d => d);
        }
    }

    /// <summary>
    /// Each remaining item unit drops with chance 1/(touchdowns still required + 1). For example, 3
    /// required and 1 scored gives 1/3 per unit, and 0 still required gives chance 1, so everything
    /// left drops. ToList snapshots the items so that Remove inside the loop doesn't alter the
    /// sequence being enumerated.
    /// </summary>
    public void SpawnLootForTouchdown(Vector2 fieldPosition) {
        var numTdsUntilLootAvail = (SuccessfulDrivesRequired - SuccessfulDrives);
        var touchdownPercentChance = 1f/(numTdsUntilLootAvail + 1);
        foreach (var item in _lootRemaining.Items.ToList()) {
            for (var i = 0; i < item.Quantity; i++) {
                if (UnityEngine.Random.value <= touchdownPercentChance) {
                    _lootOnField.Add(item.Item, 1);
                    _lootRemaining.Remove(item.Item, 1);
                }
            }
        }
        // First-win items are added in full and then cleared, so they appear only on the first
        // spawn. The field inventory shown also contains units left uncollected from earlier
        // touchdowns.
        _lootOnField.Add(_lootForFirstWin);
        _lootForFirstWin.Clear();
        FieldEffects.Inst.showInventoryItems(this, _lootOnField, fieldPosition);
    }

    Vector2 RandomPositionInEndZone() {
        // x spans the field width around 0 and y spans ±5, both scaled by 0.7. With Direction -1
        // the result lies within -55 ± 3.5 on y.
        var randomOffset = new Vector2(UnityEngine.Random.value * Field.Width - Field.Width/2f, UnityEngine.Random.value * 10f - 5f)*0.7f;
        return new Vector2(0f, 55f*Direction) + randomOffset;
    }

    public void OnPlayStageChange(PlayStageEnum playStage) {
        if (playStage == PlayStageEnum.PreLiningUp) {
            // Players are destroyed before the next LiningUp builds new ones, so a lineup never
            // stacks on an old one.
            ClearPlayers();
        }
        else if (playStage == PlayStageEnum.LiningUp) {
            InstantiateFormation(Match.Inst.LineOfScrimmage);
        }
        else if (playStage == PlayStageEnum.InPlay) {
            // Routes are saved at snap time, indexed by formation slot (an empty slot keeps its
            // default route), so the next lineup can restore them when AutoRecallLastPlay is on.
            var routes = _positionToPlayer.Select((p, x) => p != null ? p.PlayerRoute.GetRoute() : FormationManager.Position(_formation, x).route).ToList();
            if (IsOffense) {
                previousOffenseRoutes = routes;
            } else {
                previousDefenseRoutes = routes;
            }
        }
    }
    
    /// <summary>
    /// Destroy removes the objects at the end of the frame, but the references are cleared right
    /// away. The slot array keeps its length and InstantiateFormation reallocates it.
    /// </summary>
    public void ClearPlayers() {
        foreach (var p in _players) {
            Destroy(p.gameObject);
        }
        _players.Clear();
        for (var x = 0; x < _positionToPlayer.Length; x++) {
            _positionToPlayer[x] = null;
        }
    }

    List<Player> _players = new List<Player>();
    Player[] _positionToPlayer = new Player[0];

    public float AveragePlayerSpeedOnField {
        get {
            // LINQ Average throws on an empty sequence, so this needs at least one player on the
            // field.
            return (float)_positionToPlayer.Where(p => p != null).Average(p => p.PlayerData.Speed);
        }
    }

    /// <summary>
    /// Indexed by formation slot and filled at snap time; InstantiateFormation reads an entry only
    /// when the slot index is below Count.
    /// </summary>
    List<RouteType> previousOffenseRoutes = new List<RouteType>();
    List<RouteType> previousDefenseRoutes = new List<RouteType>();

    public void InstantiateFormation(float lineOfScrimmage) {
        // For defense with RandomLineShift, (Range(0,6)-3)*0.5 gives one of -1.5, -1, -0.5, 0, 0.5
        // or 1, added to every defender alike.
        Vector2 randomOffset = IsDefense && MatchLaunchParams.Inst.Stage.MatchType.RandomLineShift ? new Vector2((UnityEngine.Random.Range(0, 6) - 3) * 0.5f, 0.0f) : Vector2.zero;
        _formation = IsOffense ? MatchLaunchParams.Inst.OffenseFormation : _stage.DefenseFormation;
        // Both arrays are sized by the formation's slot count. playerDatas holds null wherever
        // TeamData has no player for that slot.
        _positionToPlayer = new Player[FormationManager.NumPlayers(_formation)];
        var playerDatas = new PlayerData[FormationManager.NumPlayers(_formation)];
        for (int i = 0; i < playerDatas.Length; i++) {
            playerDatas[i] = TeamData.HasPlayer(_formation, i) ? TeamData.Player(_formation, i) : null;
        }

        if (IsDefense) {
            //shuffle players.
            var swaps = MatchLaunchParams.Inst.Stage.MatchType.IsTutorial ? 0 : (playerDatas.Count(p => p != null) > 4 ? 2 : 1);
            for (int i = 0; i < swaps; i++) {
                var playerToSwap = UnityEngine.Random.Range(0, playerDatas.Length);
                while (playerDatas[playerToSwap] == null) {
                    playerToSwap = UnityEngine.Random.Range(0, playerDatas.Length);
                }
                var randomPlayerToSwapWith = UnityEngine.Random.Range(0, playerDatas.Length);
                var tmp = playerDatas[playerToSwap];
                playerDatas[playerToSwap] = playerDatas[randomPlayerToSwapWith];
                playerDatas[randomPlayerToSwapWith] = tmp;
            }
        }

        // Each slot with data gets a player offset by FormationPositionOffset against Direction,
        // plus the shared shift. Its line limit sits 2.0 from scrimmage for offense and 0.5 for
        // defense, for example 20 - 1*2.0 = 18 for offense moving in the +1 direction.
        for (var x = 0; x < FormationManager.NumPlayers(_formation); x++) {
            var position = FormationManager.Position(_formation, x);
            var playerData = playerDatas[x];
            if (playerData != null) {
                var p = Instantiate(_playerPrefab);
                var lineOfScrimmageDistance = IsOffense ? 2.0f : 0.5f;
                p.Initialize(this, Opponent._material, _material, GetComponent<AiPlayDirector>(), playerData, position.pos - Direction * playerData.FormationPositionOffset + randomOffset, lineOfScrimmage - (Direction * lineOfScrimmageDistance), position.abbreviation);
                // Restores the route saved at the last snap for this slot when AutoRecallLastPlay
                // is on, otherwise uses the formation's default route.
                if (IsOffense && x < previousOffenseRoutes.Count && MatchConstants.Inst.AutoRecallLastPlay) {
                    p.PlayerRoute.SetRoute(previousOffenseRoutes[x]);
                } else if (IsDefense && x < previousDefenseRoutes.Count && MatchConstants.Inst.AutoRecallLastPlay) {
                    p.PlayerRoute.SetRoute(previousDefenseRoutes[x]);
                } else {
                    p.PlayerRoute.SetRoute(position.route);
                }
                // The ball goes to whoever fills a hasBall position.
                if (position.hasBall) {
                    Football.Inst.player = p;
                }
                _players.Add(p);
                _positionToPlayer[x] = p;
            }
        }
    }

    /// <summary>
    /// A player counts as uncovered when no opponent's AI has them as its ManTarget.
    /// </summary>
    public bool HasUncoveredCatchingPlayer {
        get {
            foreach (var p in _players) {
                if (!IsManCovered(p) && p.CanCatch) {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Predicts each position linearly after atTime seconds from Rigidbody2D velocity; atTime 0
    /// uses current positions. Squared distances keep the same ordering without a square root, and
    /// the result is null when no uncovered catcher exists.
    /// </summary>
    public Player ClosestUncoveredCatchingPlayer(Vector2 pos, float atTime = 0.0f) {
        Player closest = null;
        var closestMag = float.MaxValue;
        foreach (var p in _players) {
            var predictedPos = p.transform.position.ToVector2() + p.GetComponent<Rigidbody2D>().velocity*atTime;
            var mag = (predictedPos - pos).sqrMagnitude;
            if (!IsManCovered(p) && p.CanCatch && mag < closestMag) {
                closest = p;
                closestMag = mag;
            }
        }
        return closest;
    }

    public bool IsManCovered(Player p) {
        foreach (var mp in _opponent._players) {
            if (mp.Ai.ManTarget == p) {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks the catching player with the largest Inset from zone.clamp; unlike the overload above,
    /// man coverage is not checked.
    /// </summary>
    public Player ClosestUncoveredCatchingPlayer(Zone zone) {
        Player bestInLane = null;
        var bestInLaneAmt = float.MinValue;
        foreach (var p in _players) {
            var mov = zone.clamp(p.transform.position);
            if (bestInLaneAmt < mov.Inset && p.CanCatch) {
                bestInLaneAmt = mov.Inset;
                bestInLane = p;
            }
        }
        return bestInLane;
    }

    /// <summary>
    /// Returns the player of that category with the largest x, skipping omit, or null when none is
    /// left; LeftMostPlayer mirrors this with the smallest x.
    /// </summary>
    public Player RightMostPlayer(PlayerCategory type, Player omit = null) {
        float best = float.MinValue;
        Player bestPlayer = null;
        foreach (var p in _players) {
            if (p != omit && p.PlayerCategory == type) {
                if (p.transform.position.x > best) {
                    bestPlayer = p;
                    best = p.transform.position.x;
                }
            }
        }
        return bestPlayer;
    }

    public Player LeftMostPlayer(PlayerCategory type, Player omit = null) {
        float best = float.MaxValue;
        Player bestPlayer = null;
        foreach (var p in _players) {
            if (p != omit && p.PlayerCategory == type) {
                if (p.transform.position.x < best) {
                    bestPlayer = p;
                    best = p.transform.position.x;
                }
            }
        }
        return bestPlayer;
    }

    public bool IsOffense {get;private set;}

    public bool IsDefense {
        get {
            return !IsOffense;
        }
    }

    /// <summary>
    /// Either +1 or -1 once SetTeamWithPositiveDirection has run, and 0 before that.
    /// </summary>
    public int Direction {get;private set;}

    public IEnumerable<Player> Players {
        get {
            return _players;
        }
    }

    public enum CityProgress {
        Unstarted,
        ScrimmageCompleted,
        HomeCompleted,
        Completed,
    }
}
