using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Result of one play of a stage, stored as a short-keyed dictionary.
/// </summary>
public class StageRecord
{
    public int StageId { get; set; }

    public bool IsWin { get; set; }

    public DateTime Time { get; set; }

    public static StageRecord Deserialize(Dictionary<string, object> d)
    {
        // The casts through long expect numbers stored as longs, as JSON readers commonly return
        // them; an int stored here would throw.
        return new StageRecord
        {
            StageId = (int) (long) d["Id"],
            IsWin = ((int) (long) d["S"]) > 0,
            Time = DateTime.Parse((string) d["T"], CultureInfo.InvariantCulture)
        };
    }

    public Dictionary<string, object> Serialize()
    {
        var r = new Dictionary<string, object>();
        r["Id"] = StageId;
        r["S"] = IsWin ? 1 : 0;
        // Written and read in the invariant culture, so a change of device locale reads it the same.
        r["T"] = Time.ToString("G", CultureInfo.InvariantCulture);
        return r;
    }
}
