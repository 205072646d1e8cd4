/*
 * Runs the offense lineup screen, where the player picks a team member from the bench or the
 * formation, places him in or removes him from formation slots, and can spend an experience
 * consumable on a chosen player. Clicks on the bench, the formation and the bench button change
 * team data and then call Refresh, which rebuilds every icon's state from `_team`,
 * `_selectedBenchPlayer` and `_consumableToSpend`. ActivateScreen must run before any click is
 * handled, because it sets the team and the spend mode. It also collects its subscriptions in
 * `_disposable` and returns a one-shot observable that fires when the user goes back or launches a
 * stage from player details.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiOffenseScreen : UiScreen {
    /// <summary>
    /// The currently selected player, whether he is on the bench or in the formation; null means
    /// nothing is selected and the details panel is hidden.
    /// </summary>
    PlayerData _selectedBenchPlayer;

    [SerializeField] UiOffensePlayerIcon _offensePlayerIconTemplate;
    [SerializeField] UiFormation _formationSingleback_7;
    [SerializeField] FtButton _backButton;
    [SerializeField] UiHeader _header;
    [SerializeField] RectTransform _bench;
    [SerializeField] RectTransform _benchHolder;
    [SerializeField] RectTransform _playerDetailsPanel;
    [SerializeField] FtButton _benchButton;
    [SerializeField] FtButton _detailsButton;

    [SerializeField] Image _detailsPortrait;
    [SerializeField] Text _detailsName;
    [SerializeField] UiPlayerScreen _playerScreen;
    [SerializeField] FtButton _playButton;
    [SerializeField] Image _detailsLightIndicator;
    [SerializeField] Text _detailsExpLevel;
    [SerializeField] UiTutorialOverlay _tutorialOverlay;
    [SerializeField] UiInventoryItem _spendExpInventoryIcon;
    [SerializeField] Text _spendExpAmount;
    [SerializeField] RectTransform _expDetailsPanel;
    
    TeamData _team;
    UiFormation _activeFormation;
    /// <summary>
    /// When set, the screen is in experience-spend mode: clicking a player consumes one of this
    /// item instead of selecting or moving him.
    /// </summary>
    Consumable? _consumableToSpend;
    [SerializeField] RectTransform _expOutOfStock;
    [SerializeField] RectTransform _expInStock;
    [SerializeField] RectTransform _expUseInstructions;
    [SerializeField] UiMatchupScreen _matchupScreen;
    /// <summary>
    /// Holds every subscription made by one ActivateScreen call, so that the next activation or the
    /// screen's exit tears them down together.
    /// </summary>
    CompositeDisposable _disposable;
    RectTransform _rectTransform;

    void Awake() {
        // Guarded so that this setup only runs in play mode and does not touch the scene while
        // editing.
        if (Application.isPlaying) {
            _activeFormation = _formationSingleback_7;
            _formationSingleback_7.gameObject.SetActive(true);
            _offensePlayerIconTemplate.gameObject.SetActive(false);
            // Bench icons are created on demand by Refresh, so any children left in the prefab are
            // removed first.
            _bench.ClearChildren();
            _benchButton.onClick.AddListener(BenchClicked);
            _formationSingleback_7.OnFormationPositionClicked += FormationPositionClicked;
        }
    }
    
    void BenchClicked() {
        // Reached only while the bench button is visible, which Refresh allows only when the
        // selected player sits in the active formation.
        _selectedBenchPlayer.Bench(_activeFormation.Formation);
        Refresh();
        var benchPlayerIcon = IconForBenchPlayer(_selectedBenchPlayer).transform;
        // The earlier punch is killed and the scale is reset before the new one, so rapid clicks
        // cannot leave the icon permanently enlarged.
        benchPlayerIcon.transform.DOKill();
        benchPlayerIcon.transform.localScale = Vector3.one;
        benchPlayerIcon.DOPunchScale(Vector3.one * 1.05f, 0.2f);
    }

    void BenchPlayerClicked(PlayerData player) {
        // In spend mode a click spends one consumable on the clicked player but does not change
        // the selection, and nothing is spent when the stock is zero.
        if (_consumableToSpend != null) {
            if (_team.Inventory.Quantity(_consumableToSpend.Value) > 0) {
                player.AddExp(ConsumableItems.Get(_consumableToSpend.Value).ExpBoostAmount);
                _team.Inventory.Remove(new InventoryItem(_consumableToSpend.Value), 1);
                _team.HasActivatedExp = true;
                // The `|=` keeps this flag true once any running back has received experience.
                _team.HasActivatedRbExp |= player.Category == PlayerCategory.RunningBack;
            }
        } else {
            // Outside spend mode, a bench click only selects the player; he is moved into the
            // formation by a later click on an empty matching slot.
            _selectedBenchPlayer = player;
            Refresh();
        }
    }

    /// <summary>
    /// Handles three cases in order: spending experience on the slot's occupant, selecting the
    /// occupant of a filled slot, or moving the selected player into an empty slot whose position
    /// type equals his category.
    /// </summary>
    void FormationPositionClicked(int formationPositionIndex) {
        if (_consumableToSpend != null) {
            if (_team.HasPlayer(_activeFormation.Formation, formationPositionIndex) && _team.Inventory.Quantity(_consumableToSpend.Value) > 0) {
                _team.Player(_activeFormation.Formation, formationPositionIndex).AddExp(ConsumableItems.Get(_consumableToSpend.Value).ExpBoostAmount);
                _team.Inventory.Remove(new InventoryItem(_consumableToSpend.Value), 1);
                _team.HasActivatedExp = true;
                _team.HasActivatedRbExp |= _team.Player(_activeFormation.Formation, formationPositionIndex).Category == PlayerCategory.RunningBack;
            }
        } else if (_team.HasPlayer(_activeFormation.Formation, formationPositionIndex)) {
            var player = _team.Player(_activeFormation.Formation, formationPositionIndex);
            _selectedBenchPlayer = player;
            
            Refresh();
        } else if (_selectedBenchPlayer != null && _selectedBenchPlayer.Category == FormationManager.Position(_activeFormation.Formation, formationPositionIndex).type) {
            _team.HasActivatedABenchPlayer = true;
            // These flags are only ever switched on; the play button checks them before letting a
            // match start.
            _team.HasActivatedATePlayer = _team.HasActivatedATePlayer || _selectedBenchPlayer.Character.Character == Character.RookieTE;
            _team.HasActivatedAnRbPlayer = _team.HasActivatedAnRbPlayer || _selectedBenchPlayer.Character.Character == Character.RookieRB;
            _selectedBenchPlayer.PositionInFormation(_activeFormation.Formation, formationPositionIndex);
            Refresh();
        }
    }
    
    /// <summary>
    /// Bench child `i` belongs to the `i`-th player of `_team.AllPlayers`, because Refresh keeps
    /// the counts equal and fills icons in that order. For example, the third player in the list
    /// maps to child 2, even when that icon is hidden because he is in the formation.
    /// </summary>
    UiOffensePlayerIcon IconForBenchPlayer(PlayerData player) {
        int index = 0;
        foreach (var p in _team.AllPlayers) {
            if (p == player) return _bench.GetChild(index).GetComponent<UiOffensePlayerIcon>();
            index++;
        }
        // Throws when the player is not in `_team.AllPlayers`.
        throw new UnityException("unable to locate icon for player " + player.Name);
    }

    UiOffensePlayerIcon IconForPlayer(PlayerData player) {
        // Prefers the player's formation icon and falls back to his bench icon when he holds no
        // slot.
        var position = player.PositionInFormation(_activeFormation.Formation);
        if (position != null) {
            return _activeFormation.IconForPosition<UiOffensePlayerIcon>(position.Value);
        }
        return IconForBenchPlayer(player);
    }

    void Refresh() {
        // Every icon is told whether a click will spend experience, so that it can show the
        // matching state.
        var shouldConsumeExp = _consumableToSpend != null;
        for (int i = 0; i < FormationManager.NumPlayers(_activeFormation.Formation); i++) {
            var icon = _activeFormation.IconForPosition<UiOffensePlayerIcon>(i);
            var positionName = FormationManager.Position(_activeFormation.Formation, i).abbreviation;
            if (_team.HasPlayer(_activeFormation.Formation, i)) {
                var player = _team.Player(_activeFormation.Formation, i);
                // Empty slots show EmptyFillable when they accept the selected player's category and
                // EmptyUnfillable otherwise; with no selection they show Empty.
                var state = _selectedBenchPlayer == player ? UiOffensePlayerIconState.Formation_FullSelected : UiOffensePlayerIconState.Formation_Full;
                icon.Set(player, _team.Inventory, i, positionName, state, shouldConsumeExp);
            } else {
                if (_selectedBenchPlayer != null) {
                    var state = FormationManager.Position(_activeFormation.Formation, i).type == _selectedBenchPlayer.Category ? UiOffensePlayerIconState.Formation_EmptyFillable : UiOffensePlayerIconState.Formation_EmptyUnfillable;
                    icon.Set(null, _team.Inventory, i, positionName, state, shouldConsumeExp);
                } else {
                    icon.Set(null, _team.Inventory, i, positionName, UiOffensePlayerIconState.Formation_Empty, shouldConsumeExp);    
                }
            }
        }
        // The bench holds one icon per team player, including players in the formation, whose
        // icons are hidden below. That way indices always line up with `AllPlayers`.
        while (_bench.childCount < _team.AllPlayers.Count()) {
            var icon = Instantiate(_offensePlayerIconTemplate);
            icon.transform.SetParent(_bench, false);
            icon.gameObject.SetActive(true);
            icon.OnBenchPlayerClick += BenchPlayerClicked;
        }
        while (_bench.childCount > _team.AllPlayers.Count()) {
            var removedIcon = _bench.GetChild(0);
            // The icon is detached before Destroy because Unity destroys objects only at the end
            // of the frame; without this, childCount would not fall and this loop would never end.
            removedIcon.transform.SetParent(null);
            Destroy(removedIcon.gameObject);
        }
        int benchIconIndex = 0;
        foreach (var p in _team.AllPlayers) {
            var benchIcon = _bench.GetChild(benchIconIndex).GetComponent<UiOffensePlayerIcon>();
            var benchPosition = string.Empty;
            // Players who hold a formation slot are hidden on the bench rather than removed, so
            // the index mapping stays intact.
            if (p.PositionInFormation(_activeFormation.Formation) != null) {
                benchIcon.gameObject.SetActive(false);
            }
            else {
                benchIcon.gameObject.SetActive(true);    
                benchIcon.Set(p, _team.Inventory, null, benchPosition, _selectedBenchPlayer == p ? UiOffensePlayerIconState.Bench_ActivatedSelected : UiOffensePlayerIconState.Bench_Activated, shouldConsumeExp);    
            }
            benchIconIndex++;
        }
        
        if (_team.HasBenchPlayers(_activeFormation.Formation)) {
            ActivateBench();
        } else {
            DeactivateBench();
        }
        
        if (_selectedBenchPlayer != null) {
            // The bench button appears only for a player in the formation, since a player already
            // on the bench cannot be benched.
            _benchButton.gameObject.SetActive(_selectedBenchPlayer.PositionInFormation(_activeFormation.Formation) != null);
            _detailsPortrait.sprite = _selectedBenchPlayer.Portrait;
            _detailsName.text = _selectedBenchPlayer.Name;
            _detailsExpLevel.text = _selectedBenchPlayer.ExpLevel.ToString();
            var hasPromotionAction = _selectedBenchPlayer.HasPromotionLevelAction(_team.Inventory);
            _detailsLightIndicator.gameObject.SetActive(hasPromotionAction);
            {
                var formationPosition = _selectedBenchPlayer.PositionInFormation(_activeFormation.Formation);
                if (formationPosition != null) {
                    var icon = _activeFormation.IconForPosition<UiOffensePlayerIcon>(formationPosition.Value);
                    icon.GetComponent<RectTransform>().DOPunchScale(Vector3.one * 1.05f, 0.2f);
                }
            }
            IconForBenchPlayer(_selectedBenchPlayer).transform.DOPunchScale(Vector3.one * 1.05f, 0.2f);
            
            _playerDetailsPanel.DOKill();
            _playerDetailsPanel.gameObject.SetActive(true);
            // The details panel is pushed off to the right by its own width and then slides back
            // to x = 0 over 0.5 s. DOKill first stops any slide still running from an earlier
            // Refresh.
            _playerDetailsPanel.AnchorX(_playerDetailsPanel.rect.width); 
            _playerDetailsPanel.DOAnchorPosX(0f, 0.5f);
        } else {
            _playerDetailsPanel.gameObject.SetActive(false);
        }
    }
    
    /// <summary>
    /// Resets the selection, installs the team and the spend mode, and then wires the spend panel,
    /// the tutorials, the gear button and the play button. The returned observable emits once: an
    /// empty result for the back button, or a result carrying LaunchStage from the player details
    /// screen.
    /// </summary>
    public IObservable<UiOffenseScreenResult> ActivateScreen(TeamData team, Stage stage = null, Consumable? consumableToSpend = null) {
        ActivateScreen(TransitionIn.FromRight);

        TransitionInFromRight();
        
        // Disposes the subscriptions of any earlier activation so that its handlers stop firing,
        // then starts a fresh set.
        _disposable = _disposable.DisposeThenCreate(this);
        
        _selectedBenchPlayer = null;
        gameObject.SetActive(true);
        _header.Hide();
        _team = team;
        _consumableToSpend = consumableToSpend;
        Refresh();
        
        _expDetailsPanel.gameObject.SetActive(_consumableToSpend != null);
        if (_consumableToSpend != null) {
            _spendExpAmount.text = ConsumableItems.Get(_consumableToSpend.Value).ExpBoostAmount.ToString();
            // StartWith pushes the current item once, so the stock panel is drawn immediately;
            // after that it only redraws when this consumable's quantity changes.
            _team.Inventory.OnItemQuantityChanged.Where(itemChanged => itemChanged.Type == InventoryItemType.Consumable && itemChanged.Consumable == _consumableToSpend).StartWith(new InventoryItem(_consumableToSpend.Value)).Subscribe(item => {
                var count = team.Inventory.Quantity(item);
                _spendExpInventoryIcon.Set(item, count, false);
                _expOutOfStock.gameObject.SetActive(count == 0);
                _expInStock.gameObject.SetActive(count > 0);
                _expUseInstructions.gameObject.SetActive(count > 0);
                // When the stock reaches zero, every player icon, including inactive ones, stops
                // taking clicks, so nothing more can be spent.
                if (count == 0) {
                    foreach (var child in transform.GetComponentsInChildrenIncludingInactive<UiOffensePlayerIcon>()) {
                        child.Button.interactable = false;
                    }
                }
            }).AddTo(_disposable);
        
            // In spend mode the panel is hidden and then slides in after a 0.5 s delay.
            _playerDetailsPanel.gameObject.SetActive(false);
            _playerDetailsPanel.AnchorX(_playerDetailsPanel.rect.width); 
            _playerDetailsPanel.DOAnchorPosX(0f, 0.5f).SetDelay(0.5f);
            
            if (team.ShouldShowExpActivationTutorial) {
                _tutorialOverlay.Activate(IconForPlayer(team.ExpActivationTutorialTargetPlayer).Button, "Upgrade His Exp", TutorialArrowSide.Left).Subscribe().AddTo(_disposable);
            }

            if (team.ShouldShowRbExpActivationTutorial) {
                _tutorialOverlay.Activate(IconForPlayer(team.RbExpActivationTutorialTargetPlayer).Button, "Upgrade His Exp", TutorialArrowSide.Left).Subscribe().AddTo(_disposable);
            }
        }
        
        // The gear button is shown once gear has been activated before, or when any formation
        // player has a promotion action available.
        var shouldShowGearButton = team.Players(_activeFormation.Formation).Any(p => p.HasPromotionLevelAction(team.Inventory));
        _detailsButton.gameObject.SetActive(team.HasActivatedGear || shouldShowGearButton);
        if (!team.HasActivatedGear && shouldShowGearButton) {
            var playerWithGear = team.Players(_activeFormation.Formation).First(p => p.HasPromotionLevelAction(team.Inventory));
            var playerIcon = _activeFormation.IconForPosition<UiOffensePlayerIcon>(playerWithGear.PositionInFormation(_activeFormation.Formation).Value);
            // A two-step tutorial that points at the first such player's icon and then, once that
            // step emits, at the details button.
            _tutorialOverlay.Activate(playerIcon.Button, "Activate your gear.", TutorialArrowSide.Left).Subscribe(_ => {
                _tutorialOverlay.Activate(_detailsButton, "Activate your gear.", TutorialArrowSide.Left);
            }).AddTo(_disposable);
        }
        _playButton.gameObject.SetActive(stage != null);
        _playButton.OnClickAsObservable().Subscribe(_ => {
            // The checks run in order and only the first failing one shows a message: Center, QB,
            // then unactivated bench, tight end or running back players. Only when all of them
            // pass does the match start.
            if (!_team.HasCenter(_activeFormation.Formation)) {
                UiRoot.ShowMessageBox("You need a Center to play.", "OK, I'll move my OL.");
            } else if (!_team.HasQb(_activeFormation.Formation)) {
                UiRoot.ShowMessageBox("You need a QB to play.", "OK, I'll start one.");
            } else if (!_team.HasActivatedABenchPlayer && _team.HasBenchPlayers(_activeFormation.Formation)) {
                UiRoot.ShowMessageBox("You have a new player sitting on the bench.", "OK, I'll activate him.");
            } else if (!_team.HasActivatedATePlayer && _team.AllPlayers.Any(p => p.Character.Character == Character.RookieTE)) {
                UiRoot.ShowMessageBox("Your new Tight End is sitting on the bench.", "OK, I'll activate him.");
            } else if (!_team.HasActivatedAnRbPlayer && _team.AllPlayers.Any(p => p.Character.Character == Character.RookieRB)) {
                UiRoot.ShowMessageBox("Your new Running Back is sitting on the bench.", "OK, I'll activate him.");
            } else {
                DeactivateScreen(TransitionOut.ToLeft);
                // After the matchup screen emits, this screen slides back in from the left.
                _matchupScreen.Activate(TeamManager.Selected, stage, _activeFormation.Formation).Subscribe(_2 => {
                    ActivateScreen(TransitionIn.FromLeft);
                }).AddTo(_disposable);
            }
        }).AddTo(_disposable);

        // Opening player details hides this screen and shows it again when details close. The
        // chain continues only when details return a stage to launch, and in that case the screen
        // hides again and emits that stage.
        var launchFromPlayerDetails = _detailsButton.OnClickAsObservable()
            .Do(_ => DeactivateScreen())
            .SelectMany(_ => _playerScreen.Activate(_detailsPortrait.transform.position, _detailsPortrait.rectTransform.rect.size, _selectedBenchPlayer))
            .Do(_ => ReactivateScreen())
            .Where(detailsResult => detailsResult.LaunchStage != null)
            .Do(_ => DeactivateScreen())
            .Select(detailsResult => new UiOffenseScreenResult { LaunchStage = detailsResult.LaunchStage });

        var returnToMainMenu = Observable.Merge(
            _backButton.OnClickAsObservable().Do(_ => TransitionOutToRight()).Select(_ => new UiOffenseScreenResult()),
            launchFromPlayerDetails
        ).Do(_ => _disposable.Dispose()).Do(_ => _header.Show());

        // Take(1) completes the returned stream after the first result.
        return returnToMainMenu.Take(1);
    }
    
    /// <summary>
    /// Brings the screen back after player details without repeating ActivateScreen's setup.
    /// Refresh picks up any changes made to the team while details were open.
    /// </summary>
    void ReactivateScreen() {
        ActivateScreen(TransitionIn.FromRight);

        gameObject.SetActive(true);
        _header.Hide();
        Refresh();
    }

    void DeactivateScreen() {
        DeactivateScreen(TransitionOut.ToRight);
        _header.Show();
        gameObject.SetActive(false);
    }

    RectTransform rectTransform {
        // Looked up on first use and cached.
        get { return _rectTransform ?? (_rectTransform = GetComponent<RectTransform>()); }
    }
    
    void ActivateBench() {
        _benchHolder.DOKill();
        _benchHolder.DOAnchorPosY(0f, 0.4f);
        // The screen's own tween is tagged with `_benchHolder`, so the DOKill calls on the bench
        // holder also stop it.
        rectTransform.DOAnchorPosY(0f, 0.4f).SetTarget(_benchHolder);
    }

    void DeactivateBench() {
        _benchHolder.DOKill();
        // Slides the bench 100 units below its own height and moves the whole screen down by 100
        // to close the gap.
        _benchHolder.DOAnchorPosY(-_benchHolder.rect.height - 100f, 1f);
        rectTransform.DOAnchorPosY(-100f, 0.4f).SetTarget(_benchHolder);
    }
}
