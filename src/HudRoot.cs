/*
 * Drives the match HUD. Start sets which panels show, fills in team names and colours, and binds
 * animated score counters to the user's team. Outside the tutorial, it subscribes to match events
 * to show banner text. The public methods let other code show or hide the intro, score box,
 * message boxes, team-name input and info text. Each of these hands off to a child panel held in a
 * serialized field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UniRx;
using Unity.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class InfoTextEntry
{
    public string Text { get; set; }
    public float Duration { get; set; }
    public float Delay { get; set; }
}

public class HudRoot : MonoBehaviour
{
    [SerializeField] private HudPauseScreen _pausePanel;
    [SerializeField] private FtButton _pauseButton;
    [SerializeField] private MessageBox _messageBox;
    [SerializeField] private Overlays _overlays;
    [SerializeField] private RectTransform _messageBoxHolder;
    [SerializeField] private StageScores _stageScores;
    [SerializeField] IntroVsPanel _introVsPanel;
    [SerializeField] TutorialScreen _tutorialScreen;
    [SerializeField] UiNameTeamScreen _nameTeamScreen;
    [SerializeField] Text _screenBigMessage;
    [SerializeField] LootIndicator _lootIndicator;
    [SerializeField] Text _bounceText;
    [SerializeField] Text _homeTeamName;
    [SerializeField] Text _awayTeamName;
    [SerializeField] Text _homeTeamScore;
    [SerializeField] Text _awayTeamScore;
    [SerializeField] RectTransform _pointScores;

    public Team Team { get; set; }
    public GameCamera GameCamera { get; set; }

    /// <summary>
    /// Both counters read the drive results of the user's team. scoreCalculator turns that list
    /// into a number, both for the starting value and for each OnScoreChanged emission, before
    /// SlowFlowInt steps toward it.
    /// </summary>
    private void AnimatePoints(Func<List<bool>, int> scoreCalculator, Text score)
    {
        var team = global::Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway);
        team.OnScoreChanged.Select(scoreCalculator).SlowFlowInt(scoreCalculator.Invoke(team.Drives), val => 4f).Subscribe(val =>
        {
            score.text = val.ToString();
            // Finishing any running tween first stops punch scales from stacking when values
            // arrive quickly.
            score.rectTransform.DOComplete();
            score.rectTransform.DOPunchScale(Vector3.one * 1.4f, 1f / 7, 10, 1f);
        });
    }

    private void Start()
    {
        _introVsPanel.gameObject.SetActive(false);
        _messageBoxHolder.gameObject.SetActive(true);
        _messageBox.gameObject.SetActive(false);
        _pausePanel.gameObject.SetActive(false);
        _overlays.gameObject.SetActive(true);
        _nameTeamScreen.gameObject.SetActive(false);
        _screenBigMessage.gameObject.SetActive(false);
        _bounceText.gameObject.SetActive(false);
        // The loot indicator shows only for match types with loot enabled.
        _lootIndicator.gameObject.SetActive(MatchLaunchParams.Inst.Stage.MatchType.EnableLoot);

        _pauseButton.onClick.AddListener(PauseClicked);

        // The tutorial shows its own screen and hides the pause button.
        _tutorialScreen.gameObject.SetActive(MatchLaunchParams.Inst.Stage.MatchType.IsTutorial);
        _pauseButton.gameObject.SetActive(!MatchLaunchParams.Inst.Stage.MatchType.IsTutorial);

        var homeTeam = global::Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway);
        var awayTeam = homeTeam.Opponent;

        _homeTeamName.text = homeTeam.TeamData.Name.Value;
        _awayTeamName.text = awayTeam.TeamData.Name.Value;
        _homeTeamName.color = homeTeam.Color1;
        _awayTeamName.color = awayTeam.Color1;

        // An A/B setting picks either the point counters or the football display; exactly one of
        // them is shown for each of the two modes.
        _pointScores.gameObject.SetActive(ABVariables.Inst.ScoreDisplayMode == ScoreDisplayMode.Points);
        _stageScores.gameObject.SetActive(ABVariables.Inst.ScoreDisplayMode == ScoreDisplayMode.Footballs);

        // The home score is 7 for each successful drive, so 2 successes show 14.
        AnimatePoints(scores => scores.Count(s => s)*7, _homeTeamScore);
        // The away score is 3 for each failed drive on top of a base of required touchdowns × 7 −
        // 4. With 3 required, it starts at 17 and 1 failure makes it 20, so three touchdowns (21)
        // outscore it.
        AnimatePoints(scores => scores.Count(s => !s) * 3 + MatchLaunchParams.Inst.Stage.MatchType.TouchdownsRequiredForWin*7-4, _awayTeamScore);

        // AddTo ties each subscription to this component, so it is disposed when the HUD is
        // destroyed.
        if (!MatchLaunchParams.Inst.Stage.MatchType.IsTutorial)
        {
            Match.Inst.OnTurnoverOnDowns.Subscribe(_ =>
            {
                _overlays.ShowInfoText("Turnover on downs. New drive.", 2.2f);
            }).AddTo(this);

            Match.Inst.OnFirstDown.Subscribe(_ =>
            {
                _overlays.ShowInfoText("First Down", 2.2f);
            }).AddTo(this);

            Match.Inst.OnTouchdown.Subscribe(_ =>
            {
                _overlays.ShowInfoText("Touchdown", 4.2f);
            }).AddTo(this);

            Match.Inst.OnBeforePreLiningUp.Subscribe(_ =>
            {
                _overlays.ShowInfoText(Str.ForDown(Match.Inst.Down) + " & " + Str.ForYards(Match.Inst.YardsToFirst), 2.2f);
            }).AddTo(this);

            Match.Inst.OnGameOver.Subscribe(isWin =>
            {
                if (isWin)
                {
                    ShowScreenText("Victory!", 4f);
                }
                else
                {
                    ShowBounceText("Loss", 0.4f, 3);
                }
            }).AddTo(this);
        }
    }

    public Sequence ShowScreenText(string text, float duration)
    {
        _screenBigMessage.text = text;
        _screenBigMessage.gameObject.SetActive(true);

        RectTransform _r = _screenBigMessage.rectTransform;

        // Starts 5000 units to the right; the first half of duration slides in with a slow finish
        // and the second half exits to the left. With duration 4, that is 2 s in and 2 s out.
        float offscreenX = 5000f;
        
        _r.AnchorX(offscreenX);

        var inpart = _r.DOAnchorPosX(0, duration / 2).SetEase(Ease.OutCubic);
        var outpart = _r.DOAnchorPosX(-offscreenX, duration / 2).SetEase(Ease.InCubic);

        return DOTween.Sequence().Append(inpart).Append(outpart);
    }

    public Sequence ShowBounceText(string text, float duration, int bounces)
    {
        _bounceText.text = text;
        _bounceText.gameObject.SetActive(true);

        RectTransform _r = _bounceText.rectTransform;

        // Starts 600 units up and bounces down to the anchor, then waits 1 s and fades out over 1
        // s.
        float offscreenY = 600f;

        _r.AnchorY(offscreenY);

        return _bounceText.rectTransform.DoBounce(Vector3.zero, duration, bounces).Append(_bounceText.DOFade(0, 1).SetDelay(1));
    }

    public void ShowIntroVs()
    {
        // The panel is activated before Activate runs, so its animation has an active object.
        _introVsPanel.gameObject.SetActive(true);
        _introVsPanel.Activate(0.7f);
    }

    public void HideIntroVs()
    {
        _introVsPanel.Deactivate();
    }

    public void ShowIntroStart()
    {
        _introVsPanel.ShowStart();
    }

    public void ShowScoreBox()
    {
        _stageScores.Activate(MatchLaunchParams.Inst.Stage.MatchType.TouchdownsRequiredForWin, MatchLaunchParams.Inst.Stage.MatchType.FailuresAllowed);
    }

    public void PauseClicked()
    {
        _pausePanel.Activate();
    }

    public IObservable<Unit> ShowMessageBox(string Text, string Button)
    {
        // Each call clones the message box template under the holder, so several can exist at
        // once.
        var messageBox = _messageBoxHolder.gameObject.AddWithComponent(_messageBox, TransformCloneType.KeepOriginal);
        // The returned stream comes from the clone's Show and slides in from the right and out to
        // the left.
        return messageBox.Show(Text, Button, null, TransitionIn.FromRight, TransitionOut.ToLeft, false);
    }

    public IObservable<string> ShowNameTeamInputBox()
    {
        // The screen is shown first; the returned stream comes from its Activate.
        _nameTeamScreen.gameObject.SetActive(true);
        return _nameTeamScreen.Activate();
    }

    public void ShowInfoText(string text, float duration = 0)
    {
        _overlays.ShowInfoText(text, duration);
    }

    public void HideInfoText()
    {
        _overlays.HideInfoText();
    }
}
