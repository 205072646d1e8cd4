/*
 * Shows a pre-match comparison of the team against a stage's opponent and starts the match.
 * Activate transitions the screen in and binds the team name. It then tweens three bars to the
 * team's share of average speed, agility and strength, and wires the play button to spend stamina
 * and launch the scenario. It returns the back-button stream, which closes the screen when it
 * fires.
 */
using System;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiMatchupScreen : UiScreen
{
    [SerializeField] private FtButton _backButton;
    [SerializeField] private FtButton _playButton;
    [SerializeField] private Image _speedBar;
    [SerializeField] private Image _agilityBar;
    [SerializeField] private Image _strengthBar;
    [SerializeField] private Text _teamName;
    [SerializeField] private Text _opponentName;

    CompositeDisposable _disposable;

    public IObservable<Unit> Activate(TeamData team, Stage stage, FormationEnum formation)
    {
        ActivateScreen(TransitionIn.FromRight);
        // The team-name and play-button subscriptions go into this composite. The returned back
        // stream is not in it; the caller owns that one.
        _disposable = _disposable.DisposeThenCreate(this);


        TransitionInFromRight();
        team.Name.Subscribe(name => _teamName.text = name)
            .AddTo(_disposable);
        _opponentName.text = stage.TeamName;
        _opponentName.color = stage.Color1;
        var duration = 2f;


        var teamSpeed = team.AveragePlayerSpeed(formation);
        // The opponent is built from the stage and measured in its defense formation. Each bar
        // below builds a fresh copy.
        var opponentSpeed = stage.CreateTeamData().AveragePlayerSpeed(stage.DefenseFormation);
        // DOComplete finishes any bar tween still running, so an old fill cannot overwrite the
        // reset to 0.
        _speedBar.DOComplete();
        _speedBar.fillAmount = 0f;
        // The bar fills to the team's share of the total over 2 seconds. For example, speeds of 6
        // and 4 give 6 / 10 = 0.6.
        _speedBar.DOFillAmount(teamSpeed / (teamSpeed + opponentSpeed), duration);

        var teamAgility = team.AveragePlayerAgility(formation);
        var opponentAgility= stage.CreateTeamData().AveragePlayerAgility(stage.DefenseFormation);
        _agilityBar.DOComplete();
        _agilityBar.fillAmount = 0f;
        _agilityBar.DOFillAmount(teamAgility / (teamAgility + opponentAgility), duration);

        var teamStrength = team.AveragePlayerStrength(formation);
        var opponentStrength = stage.CreateTeamData().AveragePlayerStrength(stage.DefenseFormation);
        _strengthBar.DOComplete();
        _strengthBar.fillAmount = 0f;
        _strengthBar.DOFillAmount(teamStrength / (teamStrength + opponentStrength), duration);

        _playButton.OnClickAsObservable().Subscribe(_ =>
                                                    {
                                                        DeactivateScreen(TransitionOut.ToLeft);   

                                                        // Stamina is spent only while the stamina flag is
                                                        // on. The launch happens either way.
                                                        if (ABVariables.Inst.IsStaminaEnabled)
                                                        {
                                                           team.SpendStamina(stage.StaminaRequired);
                                                        }

                                                        Launcher.Inst.LaunchScenario(stage, formation);

                                                    })
            .AddTo(_disposable);

        return _backButton.OnClickAsObservable().Do(_ => DeactivateScreen(TransitionOut.ToRight)).AsUnitObservable();
    }
}
