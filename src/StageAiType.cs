/*
 * Three shared AI tuning presets, each giving a min-max range for task-switch alertness and for
 * reaction time, with FromEnum mapping the enum to its instance. Setters are public, so changing a
 * preset changes it for every stage that holds it.
 */
using System;

public class StageAiType
{
    public static StageAiType Easy = new StageAiType {
        AiSwitchTaskAlertnessMin = 0.1f,
        AiSwitchTaskAlertnessMax = 0.4f,
        AiReactionTimeMin = 2.0f,
        AiReactionTimeMax = 3.0f
    };
    public static StageAiType Medium = new StageAiType {
        AiSwitchTaskAlertnessMin = 0.15f,
        AiSwitchTaskAlertnessMax = 0.5f,
        AiReactionTimeMin = 1.7f,
        AiReactionTimeMax = 2.2f
    };
    public static StageAiType Hard = new StageAiType {
        AiSwitchTaskAlertnessMin = 0.5f,
        AiSwitchTaskAlertnessMax = 1.0f,
        AiReactionTimeMin = 0.7f,
        AiReactionTimeMax = 1.2f
    };

    public float AiSwitchTaskAlertnessMin { get; set; }
    public float AiSwitchTaskAlertnessMax { get; set; }
    public float AiReactionTimeMin { get; set; }
    public float AiReactionTimeMax { get; set; }

    public static StageAiType FromEnum (StageAiTypeEnum e)
    {
        switch (e)
        {
            case StageAiTypeEnum.Easy:
                return Easy;
            case StageAiTypeEnum.Medium:
                return Medium;
            case StageAiTypeEnum.Hard:
                return Hard;
        }

        // Reached by any value other than the three cases, such as an integer cast to the enum.
        throw new Exception("unknown enum " + e);
    }
}
