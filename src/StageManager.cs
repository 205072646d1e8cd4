/*
 * A singleton MonoBehaviour that builds the campaign tables: two hard-coded circuits with their
 * cities, then one Stage per row of the stages text resource, added to its city and indexed by id.
 * Other code reaches it through Inst for lookups by id or city, stage enumeration in
 * circuit-city-stage order, the sequence numbers behind Stage rewards, and dropdown labels. A bad
 * row throws and stops the rebuild part way.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class StageManager : MonoBehaviour
{
    public static StageManager Inst { get; private set; }

    private List<Circuit> _circuits = new List<Circuit>();
    private Dictionary<CityEnum, City> _cities = new Dictionary<CityEnum, City>();
    private Dictionary<int, Stage> _stages = new Dictionary<int, Stage>();

    /// <summary>
    /// During play the first instance keeps Inst and any later one destroys its GameObject before
    /// loading; outside play mode that check is skipped, so the newest instance to wake takes over
    /// Inst.
    /// </summary>
    private void Awake()
    {
        if (Inst != null && Inst != this && Application.isPlaying)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            Inst = this;
        }

        Load();

        if (Application.isPlaying)
        {
            DontDestroyOnLoad(gameObject);
        }
    }

    /// <summary>
    /// Sets Inst as well as reloading, so in the editor the instance that last ran Update is Inst;
    /// during play it returns at once, leaving loading to Awake alone.
    /// </summary>
    private void Update()
    {
        // always reload, unity will hot reload if the file changes
        if (Application.isPlaying)
            return;

        Inst = this;
        Load();
    }

    public Circuit Test { get; private set; }
    public Circuit Rookie { get; private set; }
    public Circuit Amateur { get; private set; }

    private T ParseEnum<T>(string val)
    {
        return (T) Enum.Parse(typeof(T), val);
    }

    private T? ParseNullableEnum<T>(string val) where T : struct
    {
        // An empty cell means no value and yields null; any other text must parse as the enum or
        // Enum.Parse throws.
        return val == string.Empty ? (T?) null : (T) Enum.Parse(typeof(T), val);
    }

    /// <summary>
    /// An empty character cell means that slot has no player and is skipped. A blank offset gives
    /// Vector2.zero; a non-blank one must split on ',' into exactly two floats. Load passes only
    /// the first four arguments, so both level modifiers stay empty and become 0.
    /// </summary>
    private void AddPlayerCell(List<StagePlayer> characters, Formation34_7 position, string character, string posOffset, string expLevelModifier = "", string promotionLevelModifier = "")
    {
        if (character != string.Empty)
        {
            var offset = Vector2.zero;
            if (posOffset.Trim() != string.Empty)
            {
                var offsetSplit = posOffset.Split(',');
                if (offsetSplit.Length != 2)
                {
                    throw new ArgumentException("unable to parse pos: " + posOffset);
                }
                try
                {
                    offset = new Vector2(float.Parse(offsetSplit[0]), float.Parse(offsetSplit[1]));
                }
                catch (Exception)
                {
                    // Any float parse failure is rethrown as ArgumentException carrying the raw
                    // offset text.
                    throw new ArgumentException("unable to parse pos: " + posOffset);
                }
            }

            characters.Add(new StagePlayer(ParseEnum<Character>(character), (int) position, offset, 
                expLevelModifier == string.Empty ? 0 : int.Parse(expLevelModifier), 
                promotionLevelModifier == string.Empty ? 0 : int.Parse(promotionLevelModifier)
            ));
        }
    }

    /// <summary>
    /// Each non-empty cell has the form Type.Name, where Type is Gear, Char or Cons and Name parses
    /// as the matching enum; text after a second dot is ignored, and a cell without a dot fails on
    /// the missing second token.
    /// </summary>
    private Inventory ParseInventory(params string[] items)
    {
        var inventory = new Inventory();
        foreach (var item in items)
        {
            if (item != string.Empty)
            {
                var tokens = item.Split('.');

                var type = tokens[0];
                var id = tokens[1];

                if (type == "Gear")
                {
                    inventory.Add(new InventoryItem(ParseEnum<Gear>(id)));
                }
                else if (type == "Char")
                {
                    inventory.Add(new InventoryItem(ParseEnum<Character>(id)));
                }
                else if (type == "Cons")
                {
                    inventory.Add(new InventoryItem(ParseEnum<Consumable>(id)));
                }
                else
                {
                    throw new ApplicationException("unknown inventory type \"" + type + "\"");
                }
            }
        }

        return inventory;
    }

    public Stage GetStage(int stage)
    {
        return _stages[stage];
    }

    public City GetCity(CityEnum city)
    {
        return _cities[city];
    }

    /// <summary>
    /// Cities enter their circuit in call order, which sets the city order used by every stage
    /// enumeration and dropdown label.
    /// </summary>
    private void AddCity(Circuit circuit, CityEnum cityEnum, string cityName)
    {
        var city = new City(circuit, cityEnum, cityName);
        circuit.AddCity(city);
        _cities[cityEnum] = city; 
    }

    private void Load()
    {        
        _circuits.Clear();
        _cities.Clear();
        _stages.Clear();
        
        Rookie = new Circuit(1, "Rookie Circuit", false, null, StateRegion.Northeast);
        _circuits.Add(Rookie);

		// Amateur is built with Rookie as its previous circuit; the order of _circuits also drives
		// NextCircuit, PrevCircuit and sequence numbers.
		Amateur = new Circuit(2, "Amateur Circuit", false, Rookie, StateRegion.Pacific);
        _circuits.Add(Amateur);

        // Cities must exist before rows are read, since each row finds its city through GetCity.
        AddCity(Rookie, CityEnum.C1_Wilmington, "Wilmington");
        AddCity(Rookie, CityEnum.C1_Pittsburgh, "Pittsburgh");
        AddCity(Rookie, CityEnum.C1_Providence, "Providence");
        AddCity(Rookie, CityEnum.C1_Rochester, "Rochester");
        AddCity(Rookie, CityEnum.C1_Portland, "Portland");

        AddCity(Amateur, CityEnum.C2_Seattle, "Seattle");
        AddCity(Amateur, CityEnum.C2_LasVegas, "Las Vegas");
        AddCity(Amateur, CityEnum.C2_SanJose, "San Jose");
        AddCity(Amateur, CityEnum.C2_LosAngeles, "Los Angeles");

        var data = Resources.Load("stages - stages") as TextAsset;
        var content = data.text;

        var lines = content.Split('\n');
        // The first line holds the column names; cells are trimmed, which also drops the '\r' left
        // when Windows line endings are split on '\n'.
        var headerCells = lines.First().Split(',').Select(cell => cell.Trim()).ToList();

        var dataRows = lines.Skip(1);
        // Rows may have fewer cells than the header, leaving later columns absent so their lookup
        // fails, but never more. The query is lazy, so the too-many-cells exception is thrown as
        // the foreach below advances, outside the per-row try, without the row id.
        var rowData = dataRows
            .Select(row => row.Split(',').Select(cell => cell.Trim()).ToList())
            .Select(row =>
                {
                    var dict = new Dictionary<string, string>();
                    for (var i = 0; i < row.Count; i++)
                    {
                        if (i >= headerCells.Count)
                        {
                            throw new UnityException("too many cells - found value: \"" + row[i] + "\"");
                        }
                        dict[headerCells[i]] = row[i];
                    }
                    return dict;
                })
            ;
     
        foreach (var row in rowData)
        {
            // Read before the try so the wrapper message can name the failing row.
            var debugId = row["id"];

            try
            {
                var id = int.Parse(row["id"]);

                var city = ParseEnum<CityEnum>(row["city"]);

                var cityObj = GetCity(city);

                var difficulty = ParseEnum<DifficultyEnum>(row["diff"]);
                
                var points = int.Parse(row["pts"]);
                var oppPoints = int.Parse(row["oPts"]);
                var timeLeft = int.Parse(row["time"]);

                var matchType = MatchType.FromName(row["matchType"]);

                var aiType = StageAiType.FromEnum(ParseEnum<StageAiTypeEnum>(row["ai"]));
                
                var basePromotionLevel = ParseEnum<PromotionLevel>(row["tier"]);
                var baseExpLevel = int.Parse(row["oppExp"]);

                var lootFirstWin = ParseInventory(row["lootFirstPlay1"], row["lootFirstPlay2"]);

                var loot = ParseInventory(row["loot1"], row["loot2"]);
                
                var lootRare = ParseInventory(row["lootRare1"], row["lootRare2"]);

                var teamName = row["teamName"];
                var color1 = ColorExtensions.HexStringToColor(row["color1"]);
                var color2 = ColorExtensions.HexStringToColor(row["color2"]);
                var color3 = ColorExtensions.HexStringToColor(row["color3"]);

                // Filled from seven defensive slot columns, each with an offset column; their
                // order becomes the order of the stage's players.
                var characters = new List<StagePlayer>();

                // add player cells
                AddPlayerCell(characters, Formation34_7.DtWeakSide, row["dtWeakSide"], row["dtWeakSideOffset"]);
                AddPlayerCell(characters, Formation34_7.Nt, row["nt"], row["ntOffset"]);
                AddPlayerCell(characters, Formation34_7.DtStrongSide, row["dtStrongSide"], row["dtStrongSideOffset"]);
                AddPlayerCell(characters, Formation34_7.CbWeakSide, row["cbWeakSide"], row["cbWeakSideOffset"]);
                AddPlayerCell(characters, Formation34_7.LbStrongSide, row["lbStrongSide"], row["lbStrongSideOffset"]);
                AddPlayerCell(characters, Formation34_7.CbStrongSide, row["cbStrongSide"], row["cbStrongSideOffset"]);
                AddPlayerCell(characters, Formation34_7.SWeakSide, row["sWeakSide"], row["sWeakSideOffset"]);

                var formation = ParseEnum<FormationEnum>(row["formation"]);

          		var extraInfo = ParseNullableEnum<StageIntroEnum>(row["extraInfo"]);	

                var stage = new Stage(id, matchType, cityObj, teamName, color1, color2, color3, difficulty, points, oppPoints, aiType, baseExpLevel,
	                            basePromotionLevel, formation, characters, lootFirstWin, loot, lootRare,
	                       		extraInfo, timeLeft);
                // Adding to the city comes before the duplicate-id check; either way a duplicate
                // aborts the whole Load.
                cityObj.AddStage(stage);
                if (_stages.ContainsKey(id))
                {
                    throw new UnityException("stage id already taken for " + id);
                }

                _stages[id] = stage;
            }
            catch (Exception e)
            {
                // Any failure in a row stops loading, rethrown with the row id and the original
                // exception as inner.
                throw new Exception("Failed to read level " + debugId, e);
            }     
        }

        Characters.AssertAllPromotionLevelItemsPlaced();
    }

    public IEnumerable<Circuit> Circuits
    {
        get { return _circuits; }
    }

    public Circuit GetCircuit(int id)
    {
        return Circuits.First(c => c.Id == id);
    }

    /// <summary>
    /// Yields lazily in circuit, city and in-city order, walking the tables again on each
    /// enumeration.
    /// </summary>
    public IEnumerable<Stage> AllStages(DifficultyEnum difficulty)
    {
        foreach (var circuit in Circuits)
        {
            foreach (var city in circuit.Cities)
            {
                foreach (var stage in city.Stages(difficulty))
                {
                    yield return stage;
                }
            }
        }
    }

    public IEnumerable<Stage> AllStagesWithGear(Gear gear)
    {
        // Only the last stage of each city, in either difficulty, whose regular, rare or first-win
        // loot includes the gear.
        return AllStagesBothDifficulties.Where(s => s.IsLastInCity).Where(s => s.ContainsGearInLoot(gear));
    }

    public IEnumerable<Stage> AllStagesBothDifficulties
    {
        get
        {
            foreach (var circuit in Circuits)
            {
                foreach (var city in circuit.Cities)
                {
                    foreach (var stage in city.Stages(DifficultyEnum.Normal))
                    {
                        yield return stage;
                    }
                    foreach (var stage in city.Stages(DifficultyEnum.Elite))
                    {
                        yield return stage;
                    }
                }
            }
        }
    }

    public IEnumerable<City> AllCities
    {
        get
        {
            return _cities.Values;
        }
    }

    public string[] GetDropdownNames(DifficultyEnum difficulty)
    {
        // Labels are 1-based circuit.city.stage followed by the city name; the first stage of San
        // Jose, third city of the second circuit, reads "2.3.1 San Jose". Flattened in the same
        // order as AllStages, so an array index matches StageForIndex.
        return _circuits.SelectWithIndex((circuit, circuitIndex) =>
            circuit.Cities.SelectWithIndex((city, cityIndex) => city.Stages(difficulty).SelectWithIndex((stage, stageIndex) => string.Format("{0}.{1}.{2} {3}", circuitIndex + 1, cityIndex + 1, stageIndex + 1, city.Name))))
            .SelectMany(circuits => circuits)
            .SelectMany(cities => cities)
            .ToArray();
    }

    public Circuit NextCircuit(Circuit c)
    {
        // Stops one short of the end, so the last circuit, like a circuit not in the list, gives
        // null; PrevCircuit mirrors this for the first.
        for (var i = 0; i < _circuits.Count - 1; i++)
        {
            if (_circuits[i] == c)
            {
                return _circuits[i + 1];
            }
        }
        return null;
    }

    public Circuit PrevCircuit(Circuit c)
    {
        for (var i = 1; i < _circuits.Count; i++)
        {
            if (_circuits[i] == c)
            {
                return _circuits[i - 1];
            }
        }
        return null;
    }

    public int StageSequenceNum(Stage stage)
    {
        // Position among all Normal stages across circuits; an Elite stage maps to its city's last
        // Normal stage. Example: if the first city has four Normal stages they get 0 to 3, and all
        // its Elite stages get 3.
        return AllStages(DifficultyEnum.Normal).IndexOf(stage.Difficulty == DifficultyEnum.Normal ? stage : stage.City.LastStage(DifficultyEnum.Normal));
    }

    public Stage StageForIndex(DifficultyEnum difficulty, int index)
    {
        // ElementAt walks the enumeration from the start on each call and throws
        // ArgumentOutOfRangeException past the end.
        return AllStages(difficulty).ElementAt(index);
    }

    public int CircuitIndex(Circuit circuit)
    {
        return _circuits.IndexOf(circuit);
    }

    private static Inventory InventoryFromNullablObjects(params object[] list)
    {
        var inventory = new Inventory();
        // Null entries are skipped; any other entry must be a boxed int, or the cast throws
        // InvalidCastException.
        foreach (var item in list)
        {
            if (item != null)
            {
                inventory.Add(InventoryItem.FromLootId((int) item));
            }
        }
        return inventory;
    }
}
