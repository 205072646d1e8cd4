/*
 * Drives the top bar from the selected team. Start subscribes to the team's name, cash, gold,
 * stamina, experience and level streams, updating the texts and the experience bar as these
 * change. Buttons open the purchase screen, the stamina overlay and the account screen. The gold,
 * cash and stamina buttons show only when the stamina variable is on. Hide and Show slide the bar
 * vertically.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiHeader : MonoBehaviour {
    [SerializeField] private Text _teamName;
    [SerializeField] private FtButton _teamButton;
    [SerializeField] private UiPurchaseScreen _purchaseScreen;
    [SerializeField] private FtButton _goldButton;
    [SerializeField] private FtButton _staminaButton;
    [SerializeField] private FtButton _cashButton;
    [SerializeField] private Text _goldAmount;
    [SerializeField] private Text _cashAmount;
    [SerializeField] private UiExpBar _expBar;
    [SerializeField] private Text _expLevel;
    [SerializeField] private Text _staminaAmount;
    [SerializeField] private UiPlayerAcquisitionScreen _playerAcquisitionScreen;
    [SerializeField] private UiTeamLevelUpScreen _teamLevelUpScreen;
    [SerializeField] private UiAccountScreen _uiAccountScreeen;
    [SerializeField] private UiStaminaPurchaseOverlay _staminaPurchaseOverlay;

    private void Start() {
        // Every subscription below uses the team captured here.
        var team = TeamManager.Selected;

        _goldButton.OnClickAsObservable().Subscribe(_ => {
            _purchaseScreen.Activate("Header");
        }).AddTo(this);

        _staminaButton.OnClickAsObservable().Subscribe(_ => {
            _staminaPurchaseOverlay.ActivateScreen(team);
        }).AddTo(this);

        _goldButton.gameObject.SetActive(ABVariables.Inst.IsStaminaEnabled);
        _cashButton.gameObject.SetActive(ABVariables.Inst.IsStaminaEnabled);
        _staminaButton.gameObject.SetActive(ABVariables.Inst.IsStaminaEnabled);

        team.Name.Subscribe(name => _teamName.text = name).AddTo(this);
        _teamButton.OnClickAsObservable().Subscribe(_ => _uiAccountScreeen.ActivateScreen(TransitionIn.FromRight)).AddTo(this);
        team.OnTotalExpIncreasedSlowFlow.Subscribe(total => {
            // The level comes from the whole-number part of the total, and the bar shows progress
            // into that level. For example, if level 3 starts at 100 total and needs 50, a total
            // of 125 gives (125-100)/50 = 0.5.
            var level = TeamLevels.LevelForTotalExp(Mathf.FloorToInt(total));
            var currentLevelExp = total - TeamLevels.TotalExpRequiredForLevel(level);
            var expRequiredForCurrentLevel = TeamLevels.Get(level).ExpRequired;
            _expBar.Set(currentLevelExp / expRequiredForCurrentLevel);
        }).AddTo(this);
        team.OnCashChangedSlowFlow.Subscribe(cash => _cashAmount.text = cash.ToString()).AddTo(this);
        team.OnGoldChangedSlowFlow.Subscribe(gold => _goldAmount.text = gold.ToString()).AddTo(this);
        team.OnStaminaChangedSlowFlow.Subscribe(stamina => _staminaAmount.text = stamina.ToString()).AddTo(this);
        // StartWith shows the current level before any increase arrives.
        team.OnLevelIncreasedSlowFlow
            .Select(l => l.Level.Level)
            .StartWith(team.ExpLevel)
            .Subscribe(level => _expLevel.text = "Level " + level)
            .AddTo(this);
    }

    public void Hide() {
        var rectTransform = this.GetComponent<RectTransform>();
        // Completing running tweens first means a quick Hide then Show starts from a finished
        // position rather than two tweens competing for the anchor.
        rectTransform.DOCompleteWithCallbacks();
        // Shifting the anchored y by the bar's height moves it a full bar height away, and Show
        // returns it to 0.
        rectTransform.DOAnchorPosY(rectTransform.sizeDelta.y, 0.5f);
    }

    public void Show() {
        var rectTransform = this.GetComponent<RectTransform>();
        rectTransform.DOCompleteWithCallbacks();
        rectTransform.DOAnchorPosY(0, 0.3f);
    }
}
