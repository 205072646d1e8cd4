/*
 * Displays one offense slot, either a bench player or a formation position, and reports clicks
 * through two events. Awake hides the check mark and routes button clicks to ButtonClicked. Set
 * stores the player and formation position, subscribes to the player's experience and level
 * streams, and derives outline, dimming, interactability and the bouncing deploy hint from the
 * state enum. SetFromEditor touches only the position label.
 */
using System;
using DG.Tweening;
using UniRx;

public class UiOffensePlayerIcon : UiPlayerPositionIcon
{
    public event Action<PlayerData> OnBenchPlayerClick;
    
    public override event Action<int> OnFormationPositionClick;
    
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image _portrait = default;
    
    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image _outline = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text _position = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text _expLevel = default;
    
    [UnityEngine.SerializeField]
    private FtButton _button = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text _emptyText = default;

    [UnityEngine.SerializeField]
    private UiCheck _check = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Text _deployHereText = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image _lightIndicator = default;

    [UnityEngine.SerializeField]
    private UnityEngine.UI.Image _border = default;

    [UnityEngine.SerializeField]
    private UiExpBar _expBar = default;

    /// <summary>
    /// Rest y of the deploy-here text, captured on the first Set so later calls can return the
    /// bouncing text to where it started.
    /// </summary>
    private float? _deployHereY;

    private PlayerData _player;

    private int? _formationPosition;
    
    /// <summary>
    /// Holds the subscriptions to the current player's streams and is replaced at the start of each
    /// Set.
    /// </summary>
    private CompositeDisposable _disposable;

    private void Awake()
    {
        _check.gameObject.SetActive(false);
        _button.onClick.AddListener(ButtonClicked);
    }

    public FtButton Button => _button;

    /// <summary>
    /// Raises the bench event with the stored player, which is null for an empty slot, then the
    /// formation event with the stored position. The position's Value is read only when the
    /// formation event has a listener.
    /// </summary>
    private void ButtonClicked()
    {
        OnBenchPlayerClick?.Invoke(_player);
        OnFormationPositionClick?.Invoke(_formationPosition.Value);
    }

    public void Set(PlayerData playerData, Inventory inventory, int? formationPosition, string position, UiOffensePlayerIconState state, bool showExp)
    {
        // The subscription container is replaced before any of this call's subscriptions are added
        // to it.
        _disposable = _disposable.DisposeThenCreate(this);
        
        _formationPosition = formationPosition;
        _position.text = position;
        _player = playerData;
        _expBar.gameObject.SetActive(showExp && playerData != null);

        if (playerData != null)
        {
            _lightIndicator.gameObject.SetActive(playerData.HasPromotionLevelAction(inventory));
            _portrait.gameObject.SetActive(true);
            _portrait.sprite = playerData.Portrait;
            _expLevel.gameObject.SetActive(true);

            _player
                .OnExpLevelProgressUpdatedSlowFlow
                .Subscribe(_expBar.Set)
                .AddTo(_disposable);
            
            // StartWith shows the current level at once, before any level-up arrives.
            _player
                .OnLevelIncreasedSlowFlow
                .StartWith(_player.ExpLevel)
                .Subscribe(level => {_expLevel.text = level.ToString();})
                .AddTo(_disposable);
            
            // Either more experience or a level-up flashes the check mark at this icon's world
            // position.
            _player
                .OnTotalExpIncreased
                .Merge(_player.OnLevelIncreasedSlowFlow)
                .Subscribe(_ => _check.Activate(transform.position))
                .AddTo(_disposable);
        }
        else
        {
            _lightIndicator.gameObject.SetActive(false);
            _portrait.gameObject.SetActive(false);
            _expLevel.gameObject.SetActive(false);
        }

        // The dimmed states are an unselected deactivated bench player and both kinds of empty
        // formation slot.
        bool inactive =
            state == UiOffensePlayerIconState.Bench_DeactivatedUnselected ||
            state == UiOffensePlayerIconState.Formation_Empty ||
            state == UiOffensePlayerIconState.Formation_EmptyUnfillable;

        _outline.gameObject.SetActive(
            state == UiOffensePlayerIconState.Bench_ActivatedSelected ||
            state == UiOffensePlayerIconState.Bench_DeactivatedSelected ||
            state == UiOffensePlayerIconState.Formation_FullSelected);

        // Selected bench players and empty formation slots ignore clicks. A selected full
        // formation slot stays clickable, and so does a dimmed deactivated bench player.
        _button.interactable = 
            state != UiOffensePlayerIconState.Bench_ActivatedSelected &&
            state != UiOffensePlayerIconState.Bench_DeactivatedSelected &&
            state != UiOffensePlayerIconState.Formation_Empty &&
            state != UiOffensePlayerIconState.Formation_EmptyUnfillable;

        // An inactive slot gets 0.5 × white, so RGB is 0.5 each and the portrait is gray.
        // Otherwise it gets full white.
        _portrait.color = ((inactive ? 0.5f : 1f) * UnityEngine.Color.white).A(1f);

        _emptyText.gameObject.SetActive(state == UiOffensePlayerIconState.Formation_Empty || state == UiOffensePlayerIconState.Formation_EmptyUnfillable);

        UnityEngine.RectTransform deployHereTextRect = _deployHereText.GetComponent<UnityEngine.RectTransform>();
        // The value is cached only once, so it is the unanimated position and not a mid-bounce
        // one.
        _deployHereY ??= deployHereTextRect.anchoredPosition.y;
        // Stops any earlier bounce and snaps back to rest before deciding whether to bounce again.
        // Without this, tweens would stack across Set calls.
        deployHereTextRect.DOKill();
        deployHereTextRect.AnchorY(_deployHereY.Value);

        bool deployHere = state == UiOffensePlayerIconState.Formation_EmptyFillable;
        _deployHereText.gameObject.SetActive(deployHere);

        if (deployHere)
        {
            // Loops forever in yoyo fashion between the rest y and y = 10, taking 0.3 s each way.
            deployHereTextRect.DOAnchorPosY(10f, 0.3f).SetLoops(-1, LoopType.Yoyo);
        }
    }

    /// <summary>
    /// Sets only the position label, leaving the player, state and events untouched.
    /// </summary>
    public override void SetFromEditor(string position)
    {
        _position.text = position;
    }
}
