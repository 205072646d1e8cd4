/*
 * Checks in-app purchases, rewarded ads and analytics, with every test booting the program in
 * Persisted mode and reading results from events, the saved team and the Log of messages. A
 * purchase with no receipt given to UnityPurchasing.ApproveNextPurchase is declined; with a
 * receipt it is approved. Relaunch quits and resets the engine world before booting again while
 * PlayerPrefs stay in place, so the analytics tests can check what carries over between runs.
 */
using System.Collections.Generic;
using System.Linq;
using MiniJSON;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests : GameTest {
  public StoreTests() {
    Program.Boot("_launchMode=Persisted");
  }

  [Fact]
  public void UnpaidPurchaseLeavesGoldAndReportsTheFailure() {
    var gold = TeamManager.Selected.Gold;
    Products.Inst.Purchase(Product.Gold_5, "shop");
    // One frame lets the purchase answer arrive; the decline leaves the gold as it was and is
    // logged with the product id.
    RunFrames(1);
    Assert.Equal(gold, TeamManager.Selected.Gold);
    Assert.Contains("purchase:payment declined:mirevik.leaguefootball.gold5", Log);
  }

  [Fact]
  public void ApprovedPurchaseAddsThePacksGoldAndSaves() {
    var gold = TeamManager.Selected.Gold;
    var approved = new List<Product>();
    Products.Inst.OnPurchaseApproved.Subscribe(approved.Add);
    // The receipt payload carries the purchase context as developerPayload, matching the "shop"
    // passed to Purchase, which then shows up in the analytics event.
    var payload = Json.Serialize(new Dictionary<string, object> {
      { "json", "{\"orderId\":\"GPA.1\"}" }, { "signature", "c2ln" },
      { "developerPayload", Json.Serialize(new Dictionary<string, object> { { "purchaseContext", "shop" } }) } });
    UnityPurchasing.ApproveNextPurchase(Json.Serialize(new Dictionary<string, object> {
      { "Store", "GooglePlay" }, { "TransactionID", "GPA.1" }, { "Payload", payload } }));

    Products.Inst.Purchase(Product.Gold_5, "shop");
    RunFrames(1);

    Assert.Equal(new[] { Product.Gold_5 }, approved);
    Assert.Contains("Flurry event: purchase {product=mirevik.leaguefootball.gold5, context=shop}", Log);
    // Reloading from disk shows the purchase was saved: the pack's 370 gold, and Gold_5 in
    // PurchasesSinceReset.
    TeamManager.LoadFromDisk();
    Assert.Equal(gold + 370, TeamManager.Selected.Gold);
    Assert.Equal(Product.Gold_5, TeamManager.Selected.Serialize()["PurchasesSinceReset"].AsJsonListOf<long>().Select(p => (Product)(int)p).Single());
  }
}

public class AdTests : GameTest {
  public AdTests() {
    Program.Boot("_launchMode=Persisted");
  }

  [Fact]
  public void ShowAdAnswersErrorWithNoAdAndSuccessForACompletedAd() {
    var results = new List<AdResult>();
    // With no test ad set, the first request answers Error; once a completed test ad is set, the
    // second answers Success, in that order.
    AdManager.Inst.ShowAd("PlayerClaimAd").Subscribe(results.Add);
    Heyzap.HZIncentivizedAd.SetTestAd("incentivized_result_complete");
    AdManager.Inst.ShowAd("PlayerClaimAd").Subscribe(results.Add);
    RunFrames(1);
    Assert.Equal(new[] { AdResult.Error, AdResult.Success }, results);
  }
}

public class AnalyticsTests : GameTest {
  // A later run of the program on the same device: quit, a fresh engine world, PlayerPrefs kept.
  static string Relaunch() {
    EngineLoop.ApplicationQuit();
    EngineLoop.Reset();
    return Program.Boot("_launchMode=Persisted");
  }

  const string FirstLaunch = "Flurry event: Application:First_Launch";

  [Fact]
  public void FirstRunLogsFirstLaunchWithItsVersionAndASecondRunDoesNot() {
    Program.Boot("_launchMode=Persisted");
    Assert.EndsWith("version=1.0}", Assert.Single(Log, l => l.StartsWith(FirstLaunch)));
    Log.Clear();
    Relaunch();
    // The relaunch finds the first launch already recorded and logs no new one.
    Assert.DoesNotContain(Log, l => l.StartsWith(FirstLaunch));
  }

  [Fact]
  public void AbValuesPersistAcrossRuns() {
    Program.Boot("_launchMode=Persisted");
    var display = ABVariables.Inst.ScoreDisplayMode;
    var touchdowns = MatchType.Easy.TouchdownsRequiredForWin;
    Relaunch();
    // After the relaunch no A/B values are held, yet the score display mode and the touchdowns to
    // win match the first run; the touchdowns are kept in PlayerPrefs as "Score" followed by the
    // number.
    Assert.Empty(ABVariables.Inst.Values);
    Assert.Equal(display, ABVariables.Inst.ScoreDisplayMode);
    Assert.Equal(touchdowns, MatchType.Medium.TouchdownsRequiredForWin);
    Assert.Equal("Score" + touchdowns, PlayerPrefs.GetString("ScoresForWin"));
  }

  [Fact]
  public void PlayTimeIsWrittenOnPauseAndCarriedIntoTheNextRun() {
    Program.Boot("_launchMode=Persisted");
    // 60 frames count as at least one second of play; pausing writes the total to PlayerPrefs, and
    // the next run starts from that total.
    RunFrames(60);
    EngineLoop.ApplicationPause(true);
    var played = PlayerPrefs.GetFloat("totalTimePlayed");
    Assert.True(played >= 1f);
    Relaunch();
    Assert.True(Analytics.Inst.TotalTimePlayed >= played);
  }

  [Fact]
  public void OnlyAStagesFirstWinLogsProgressionWithTheLossesBeforeIt() {
    Program.Boot("_launchMode=Persisted");
    var team = TeamManager.Selected;
    var stage = StageManager.Inst.StageForIndex(DifficultyEnum.Normal, 1);
    Log.Clear();
    // A loss, then a first win, then a second win: only the first win logs progression, counting
    // the one loss before it.
    foreach (var isWin in new[] { false, true, true }) {
      team.RecordStageCompletion(stage, FormationEnum.SingleBack_Seven, isWin, new Inventory());
      team.ProcessRecordedStage();
    }
    Assert.Equal("Flurry event: progression:Normal_0_Rookie Circuit:0_Wilmington:1 {prevLosses=1}", Assert.Single(Log, l => l.Contains("progression")));
  }
}
