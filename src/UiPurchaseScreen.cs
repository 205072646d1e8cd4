/*
 * Runs a gold purchase screen that fades in a backdrop, shows product buttons and starts a store
 * purchase when one is clicked. After an approved purchase it shows a check at the clicked button
 * and closes. In edit mode it only refreshes the buttons' product details every frame.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

[ExecuteInEditMode]
public class UiPurchaseScreen : MonoBehaviour
{
    [SerializeField] FtButton _backButton;
    [SerializeField] Image _fader;
    [SerializeField] UiCheck _check;
    [SerializeField] GridLayoutGroup _buttonHolder;

    float _faderOriginalAlpha;

    string _launchContext;

    Vector3 _checkPos;

    void Awake()
    {
        // In edit mode no store setup or listeners are made; Update handles the refresh instead.
        if (!Application.isPlaying)
            return;

        _check.gameObject.SetActive(false);

        Products.Inst.InitializeStore();

        _backButton.onClick.AddListener(Deactivate);

        // The backdrop's authored alpha is the fade-in target for Activate.
        _faderOriginalAlpha = _fader.color.a;

        Products
           .Inst
           .OnPurchaseApproved
           .Subscribe(_ =>
                      {
                          Debug.Log("activating check");
                          // _checkPos is the position of the button clicked last.
                          _check.Activate(_checkPos);
                          Deactivate();
                      })
           .AddTo(this);

        foreach (var purchaseButton in
            transform.GetComponentsInChildrenIncludingInactive<UiPurchaseButton>())
        {
            // Each handler captures its own button and product.
            var button = purchaseButton;
            var goldPurchase = button.Product;

            button
               .GetComponent<FtButton>()
               .onClick
               .AddListener(() =>
                            {
                                Products.Inst.Purchase(goldPurchase, _launchContext);
                                _checkPos = button.transform.position;
                            });
        }

        // The buttons are redrawn whenever the store updates its details, and once immediately.
        Products.Inst.OnProductDetailsUpdate.Subscribe(_ => RefreshProductDetails()).AddTo(this);

        RefreshProductDetails();
    }

    void Update()
    {
        if (!Application.isPlaying)
            RefreshProductDetails();
    }

    void RefreshProductDetails()
    {
        foreach (var button in
            transform.GetComponentsInChildrenIncludingInactive<UiPurchaseButton>())
            button.Refresh(Products.Inst.Details(button.Product));
    }

    public void Activate(string analyticsLaunchContext)
    {
        _launchContext = analyticsLaunchContext;
        // Pending fades are completed first, before the screen shows, so they cannot override the
        // new one and a fade-out's callback cannot hide the screen again; the fader restarts from
        // transparent.
        _fader.DOCompleteWithCallbacks();
        gameObject.SetActive(true);
        _fader.color = _fader.color.A(0);
        _fader.DOFade(_faderOriginalAlpha, 1);
        // The buttons move in radially over one second, using the holder's width.
        _buttonHolder.DORadialMovIn(_buttonHolder.GetComponent<RectTransform>().rect.width, 1);
    }

    public void Deactivate()
    {
        _buttonHolder.DORadialMovOut(_buttonHolder.GetComponent<RectTransform>().rect.width);

        // Pending fades are finished first, and the screen is hidden only once this fade-out to
        // transparent completes.
        _fader.DOCompleteWithCallbacks();

        _fader
           .DOFade(0, 1)
           .OnComplete(() => gameObject.SetActive(false));
    }
}
