/*
 * Checks the game's startup data: a first-run boot lands in a tutorial match on the first Normal
 * stage, and the stages table loads into two circuits and nine cities, each with Normal and Elite
 * stages. A row naming an unknown city makes loading fail with that row's level id.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class LaunchTests : GameTest {
  [Fact]
  public void FirstRunStartsTheTutorialMatch() {
    Assert.Equal("match", Program.Boot("_launchMode=PersistedFirstrun"));
    var stage = MatchLaunchParams.Inst.Stage;
    Assert.True(stage.MatchType.IsTutorial);
    Assert.Same(StageManager.Inst.AllStages(DifficultyEnum.Normal).First(), stage);
  }

  [Fact]
  public void StagesTableLoadsIntoCircuitsCitiesAndStages() {
    // The object is left active here, so adding the manager loads the table at once; the last test
    // keeps it inactive to call Load itself.
    new GameObject("StageManager").AddComponent<StageManager>();
    var circuits = StageManager.Inst.Circuits.ToList();
    Assert.Equal(2, circuits.Count);
    Assert.Equal(9, StageManager.Inst.AllCities.Count());
    foreach (var city in StageManager.Inst.AllCities) {
      Assert.NotEmpty(city.Stages(DifficultyEnum.Normal));
      Assert.NotEmpty(city.Stages(DifficultyEnum.Elite));
    }
    var first = StageManager.Inst.StageForIndex(DifficultyEnum.Normal, 0);
    Assert.Equal(CityEnum.C1_Wilmington, first.City.Id);
    Assert.Same(first, StageManager.Inst.GetStage(first.Id));
    Assert.Equal(0, StageManager.Inst.StageSequenceNum(first));
  }

  [Fact]
  public void BadStageRowFailsWithItsLevelId() {
    var path = Path.Combine(AppContext.BaseDirectory, "Resources", "stages - stages.csv");
    var original = File.ReadAllText(path);
    try {
      // Splitting and rejoining on '\n' leaves any '\r' at line ends in place, so only the city
      // cell of the fourth line changes; cells[0] is the level id the error must carry.
      var lines = original.Split('\n');
      var cells = lines[3].Split(',');
      cells[1] = "C9_Nowhere";
      lines[3] = string.Join(",", cells);
      File.WriteAllText(path, string.Join("\n", lines));
      var go = new GameObject("StageManager");
      // Deactivating before AddComponent stops the manager from loading on its own, so Load runs
      // only through the reflected call below, where its exception can be caught.
      go.SetActive(false);
      var manager = go.AddComponent<StageManager>();
      var load = typeof(StageManager).GetMethod("Load", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
      // MethodInfo.Invoke wraps whatever Load throws in a TargetInvocationException, so the
      // message is read from InnerException.
      var error = Assert.Throws<System.Reflection.TargetInvocationException>(() => load.Invoke(manager, null)).InnerException;
      Assert.Equal("Failed to read level " + cells[0], error.Message);
    }
    finally {
      // The file is shared with the other tests, so the original text is written back even when an
      // assertion fails.
      File.WriteAllText(path, original);
    }
  }
}
