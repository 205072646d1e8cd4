/*
 * Represents a city within one circuit. It holds stages of every difficulty in a single list and
 * filters them by difficulty lazily on each query. All neighbour and first/last questions are
 * passed to its Circuit, so they depend on the circuit's city list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class City
{
    List<Stage> _stages = new List<Stage>();

    public City(Circuit circuit, CityEnum id, string name)
    {
        Circuit = circuit;
        Id = id;
        Name = name;
    }

    public CityEnum Id { get; private set; }
    public string Name { get; private set; }

    /// <summary>
    /// Lazy filter in insertion order; NumStages, Stage, FirstStage and LastStage each re-walk it
    /// on every call.
    /// </summary>
    public IEnumerable<Stage> Stages(DifficultyEnum difficulty)
    {
        foreach (var stage in _stages)
        {
            if (stage.Difficulty == difficulty)
            {
                yield return stage;
            }
        }
    }

    public int NumStages(DifficultyEnum difficulty)
    {
        return Stages(difficulty).Count();
    }

    public Circuit Circuit { get; private set; }

    public int IndexWithinCircuit { get { return Circuit.Cities.IndexOf(this); } }

    public void AddStage(Stage stage)
    {
        _stages.Add(stage);
    }

    /// <summary>
    /// Index counts only stages of that difficulty; an out-of-range index makes ElementAt throw
    /// ArgumentOutOfRangeException.
    /// </summary>
    public Stage Stage(DifficultyEnum difficulty, int index)
    {
        return Stages(difficulty).ElementAt(index);
    }

    /// <summary>
    /// Stages added as null are caught here, reported with the city's name.
    /// </summary>
    public void Validate()
    {
        if (_stages.Contains(null))
        {
            throw new UnityException("missing stage on city " + Name);
        }
    }

    /// <summary>
    /// First and Last throw InvalidOperationException when the city has no stage of that
    /// difficulty.
    /// </summary>
    public Stage FirstStage(DifficultyEnum difficulty)
    {
        return Stages(difficulty).First();
    }
    public Stage LastStage(DifficultyEnum difficulty)
    {
        return Stages(difficulty).Last();
    }

    public bool HasNextCity
    {
        get
        {
            return Circuit.IsLastCity(this) == false;
        }
    }
    public bool IsLast
    {
        get
        {
            return Circuit.IsLastCity(this);
        }
    }
    public City NextCity
    {
        get
        {
            return this.Circuit.NextCity(this);
        }
    }

    public bool HasPrevCity
    {
        get
        {
            return Circuit.IsFirstCity(this) == false;
        }
    }
    public bool IsFirstCity
    {
        get
        {
            return Circuit.IsFirstCity(this);
        }
    }
    public City PrevCity
    {
        get
        {
            return Circuit.PrevCity(this);
        }
    }
}
