/*
 * Static lookup of display text and progress numbers for each Goal. The lookup is built once in
 * the static constructor, and every accessor indexes it directly. A Goal with no entry makes each
 * accessor throw KeyNotFoundException.
 */
using System.Collections.Generic;

public class ProgressiveGoalParams {
    public string Name { get; set; }

    public string CompletionText { get; set; }

    public string MilestoneText { get; set; }

    public int FullProgress { get; set; }

    public int ProgressStep { get; set; }
}

public static class Goals {
    static Dictionary<Goal, ProgressiveGoalParams> _goalParams;

	static Goals () 
    {
        _goalParams = new Dictionary<Goal, ProgressiveGoalParams> {
            { Goal.WinBy7,  new ProgressiveGoalParams { Name = "300 Yards Passing",
                                                        CompletionText = "300 Yards Passing", 
                                                        MilestoneText = "{0}/300 Yards Passing", 
                                                        FullProgress = 300, ProgressStep = 15 }
            },
            {   Goal.WinBy14, 
                new ProgressiveGoalParams
                {   Name = "300 Yards Rushing",
                    CompletionText = "300 Yards Rushing",
                    MilestoneText = "{0}/300 Yards Rushing",
                    FullProgress = 300,
                    ProgressStep = 15
                }
            }
        };		
	}

    public static string Name(Goal g) {
        return _goalParams[g].Name;
    }

    public static string CompletionText(Goal g) {
        return _goalParams[g].CompletionText;
    }
   
    /// <summary>
    /// MilestoneText fills {0} with amount; for WinBy7, 120 gives "120/300 Yards Passing".
    /// </summary>
    public static string MilestoneText(Goal g, int amount) {
        return string.Format(_goalParams[g].MilestoneText, amount);
    }

    /// <summary>
    /// Both shown entries use 300 with a step of 15, i.e. 20 steps to full progress.
    /// </summary>
    public static int FullProgress(Goal g) {
        return _goalParams[g].FullProgress;
    }

    public static int ProgressStep(Goal g) {
        return _goalParams[g].ProgressStep;
    }
}
