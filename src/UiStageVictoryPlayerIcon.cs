/*
 * Draws one formation slot on the victory screen: portrait, position label, experience bar and
 * level. It binds to the player's slow-flow streams so the bar, the level and a check mark animate
 * as progress comes in. Each Set drops the bindings of the previous player.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class UiStageVictoryPlayerIcon : UiPlayerPositionIcon
{
    [SerializeField]
    Image _portrait;
    [SerializeField]
    UiExpBar _expBar;
    [SerializeField]
    Text _position;
    [SerializeField]
    Text _expLevel;
    [SerializeField]
    UiCheck _check;

    CompositeDisposable _disposable;

    /// <summary>
    /// The add and remove accessors are empty, so handlers are never stored and clicks on this icon
    /// never raise the event.
    /// </summary>
    public override event Action<int> OnFormationPositionClick
    {
        add { }
        remove { }
    }

    public void Awake()
    {
        _check.gameObject.SetActive(false);
    }

    public void Set(PlayerData playerData, string position)
    {
        // Disposing first keeps a reused icon from still updating from the player it showed
        // before.
        _disposable = _disposable.DisposeThenCreate(this);

        if (playerData == null)
        {
            // An empty slot hides the icon; a player set later shows it again.
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
            playerData.OnExpLevelProgressUpdatedSlowFlow.Subscribe(_expBar.Set).AddTo(_disposable);

            // StartWith puts the current level on screen right away; later level increases
            // overwrite it.
            playerData.OnLevelIncreasedSlowFlow
                .StartWith(playerData.ExpLevel).Subscribe(level => _expLevel.text = level.ToString())
                .AddTo(_disposable);
            // Each level gained shows the check mark at this icon's position.
            playerData.OnLevelIncreasedSlowFlow.Subscribe(level => _check.Activate(transform.position)).AddTo(_disposable);
            _position.text = position;
            _portrait.sprite = playerData.Portrait;
        }
    }

    public override void SetFromEditor(string position)
    {
        // An editor preview only: the bar is fixed at 0.75 and only the position label is set.
        _expBar.Set(0.75f);
        _position.text = position;
    }
}
