/*
 * A tab bar keyed by values of T. Each registered button selects its key, is disabled while
 * selected, and receives a shared highlight rectangle. TriggerClick either tweens the highlight's
 * position, anchors and size over half a second or, with animation off, leaves Update to snap it
 * into place. Each selection is pushed to OnSelectionChanged subscribers.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class UiTabs<T> : MonoBehaviour {
    [SerializeField]
    RectTransform _activeButtonBackground; 
    FtButton _selectedButton;
    T _selected;

    List<Tween> _tabButtonTweens = new List<Tween>();
    Subject<T> _onSelectionChanged = new Subject<T>();
    Dictionary<T, FtButton> _enumToButton = new Dictionary<T, FtButton>();

    protected RectTransform ActiveButtonBackground => _activeButtonBackground; 

    public T Selected => _selected;
    public IObservable<T> OnSelectionChanged => _onSelectionChanged;

    /// <summary>
    /// A key must be registered before TriggerClick uses it, or EnumValToButton throws.
    /// </summary>
    public void RegisterTab(T enumVal, FtButton button) {
        button.onClick.AddListener(() => TriggerClick(enumVal));
        _enumToButton[enumVal] = button;
    }

    FtButton EnumValToButton(T enumVal) {
        if (!_enumToButton.ContainsKey(enumVal)) {
            throw new UnityException("unable to find button for " + enumVal);
        }
        return _enumToButton[enumVal];
    }

    public void Update() {
        // The snap runs only while no tweens are held, so it doesn't fight a running slide.
        // Copying every frame also follows later layout changes of the selected button.
        if (_tabButtonTweens.Count == 0 && _selectedButton != null) {
            _activeButtonBackground.anchoredPosition = _selectedButton.GetComponent<RectTransform>().anchoredPosition;
            _activeButtonBackground.anchorMax = _selectedButton.GetComponent<RectTransform>().anchorMax;
            _activeButtonBackground.anchorMin = _selectedButton.GetComponent<RectTransform>().anchorMin;
            _activeButtonBackground.sizeDelta = _selectedButton.GetComponent<RectTransform>().sizeDelta;
        }
    }

    public void TriggerClick(T enumVal, bool animateTransition = true) {
        // Tweens from a previous click are dropped before new ones are added.
        _tabButtonTweens.ClearTweens(false);

        FtButton button = EnumValToButton(enumVal);

        // Unselect the current button
        if (_selectedButton != null) {
           // Re-enables the old tab; the new one is disabled below, so only the selected tab
           // ignores clicks.
           _selectedButton.interactable = true;
        }

        if (animateTransition) {
            var duration = 0.5f;
            _activeButtonBackground.DOAnchorPos(button.GetComponent<RectTransform>().anchoredPosition,
                                                duration).AddTo(_tabButtonTweens);
            _activeButtonBackground.DOAnchorMin(button.GetComponent<RectTransform>().anchorMin,
                                                duration).AddTo(_tabButtonTweens);
            _activeButtonBackground.DOAnchorMax(button.GetComponent<RectTransform>().anchorMax,
                                                duration).AddTo(_tabButtonTweens);
            _activeButtonBackground.DOSizeDelta(button.GetComponent<RectTransform>().sizeDelta,
                                                duration).AddTo(_tabButtonTweens);
        }
           
        // Select the new button
        _selectedButton = button;
        _selectedButton.interactable = false;

        _selected = enumVal;

        // Fires even when the same key is passed again, because nothing compares it with
        // _selected.
        _onSelectionChanged.OnNext(enumVal);
    }
}
