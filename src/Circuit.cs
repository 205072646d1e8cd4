/*
 * Keeps a circuit's cities in the order they were added and answers neighbour questions by
 * scanning that list. IsFirstCity and IsLastCity are true when PrevCity or NextCity finds no
 * neighbour. A city that is not in the list counts as both first and last. The order of circuits
 * relative to each other is not stored here: NextCircuit, PrevCircuit and Index are all asked of
 * StageManager.Inst on every access.
 */
using System;
using System.Collections.Generic;

public class Circuit
{
    List<City> _cities = new List<City>();

    public Circuit(int id, string name, bool hidden, Circuit prevCircuit, StateRegion stateRegion)
    {
        Id = id;
        Name = name;
        Hidden = hidden;
        Prereq = prevCircuit;
        StateRegion = stateRegion;
    }

    public int Id { get; private set; }
    public string Name { get; private set; }
    public bool Hidden { get; private set; }
    public IEnumerable<City> Cities { get { return _cities; } }
    public StateRegion StateRegion { get; private set; }
    public StageAiType StageAiType { get; private set; }
    public int StarsRequiredToUnlock { get; private set; }

    /// <summary>
    /// Three stars per city, so a circuit of 4 cities offers 12.
    /// </summary>
    public int AvailableStars { get { return _cities.Count * 3; } }

    public Circuit Prereq { get; private set; }

    public void AddCity(City city)
    {
        _cities.Add(city);
    }

    public bool IsFirstCity(City city)
    {
        return PrevCity(city) == null;
    }

    /// <summary>
    /// Starts at index 1, so the first city, or a city not in this circuit, gives null; cities are
    /// compared by reference.
    /// </summary>
    public City PrevCity(City city)
    {
        for (int i = 1; i < _cities.Count; i++)
        {
            if (_cities[i] == city)
            {
                return _cities[i - 1];
            }
        }

        return null;
    }

    public bool IsLastCity(City city)
    {
        return NextCity(city) == null;
    }

    /// <summary>
    /// Stops one short of the end, so the last city, or a city not in this circuit, gives null.
    /// </summary>
    public City NextCity(City city)
    {
        for (int i = 0; i < _cities.Count - 1; i++)
        {
            if (_cities[i] == city)
            {
                return _cities[i + 1];
            }
        }

        return null;
    }

    public bool HasNextCircuit { get { return NextCircuit != null; } }

    public Circuit NextCircuit { get { return StageManager.Inst.NextCircuit(this); } }

    public Circuit PrevCircuit { get { return StageManager.Inst.PrevCircuit(this); } }
    public bool HasPrevCircuit { get { return PrevCircuit != null; } }

    public Stage LastStage(DifficultyEnum difficulty)
    {
        return LastCity.LastStage(difficulty);
    }

    /// <summary>
    /// With no cities added, the index is -1 and the list throws ArgumentOutOfRangeException.
    /// </summary>
    public City LastCity { get { return _cities[_cities.Count - 1]; } }

    /// <summary>
    /// Lazy: yields each city's stages of that difficulty, city by city in insertion order.
    /// </summary>
    public IEnumerable<Stage> Stages(DifficultyEnum difficulty)
    {
        foreach (var city in Cities)
        {
            foreach (var s in city.Stages(difficulty))
            {
                yield return s;
            }
        }
    }

    public int Index { get { return StageManager.Inst.CircuitIndex(this); } }

}
