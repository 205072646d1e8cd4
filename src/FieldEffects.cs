/*
 * Scene singleton that spawns floating text and item icons inside each game camera's field effects
 * container and animates them with DOTween. Each show call loops over
 * UiScreenSplitter.Inst.GameCameras, so every split view gets its own copy, colored for the team
 * that camera follows. Awake must have run before any caller uses Inst. The named show methods
 * only choose a label and decide which of the good and bad colors goes to offense and which to
 * defense.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class FieldEffects : MonoBehaviour
{
    [SerializeField] private Text textPrefab;
    [SerializeField] private Color goodColor;
    [SerializeField] private Color badColor;
    [SerializeField] private Text _damagePrefab;

    public static FieldEffects Inst
    {
        get;
        private set;
    }

    /// <summary>
    /// Holds the tweens started by showInventoryItems so the next call can clear them before adding
    /// new ones.
    /// </summary>
    List<Tween> _inventoryItemTweens = new List<Tween>();

    public void Awake()
    {
        // The last instance to wake becomes Inst; Inst stays null until one does.
        Inst = this;
    }

    public void ClearEffects()
    {
        transform.ClearChildren();
    }

    Vector3 toScreenCoords(Vector2 p)
    {
        return p.ToVector3()*10f;
    }

    public void ShowDamage(int amount, Vector3 position)
    {
        foreach (var cam in UiScreenSplitter.Inst.GameCameras)
        {
            var text = Instantiate(_damagePrefab);
            text.transform.SetParent(cam.FieldEffectsContainer.transform, false);
            text.transform.localPosition = position;
            text.transform.localRotation = cam.transform.rotation;
            // Two 1 s legs move the number 2.5 and then a further 2.5 units down local Z, first
            // easing out and then speeding up. The fade runs from 1.5 s to 1.9 s, and the object
            // is destroyed when the 2 s sequence completes.
            Sequence sequence = DOTween.Sequence();
            sequence.Append(text.transform.DOLocalMoveZ(position.z - 2.5f, 1).SetEase(Ease.OutCubic));
            sequence.Append(text.transform.DOLocalMoveZ(position.z - 5, 1).SetEase(Ease.InCubic));
            sequence.OnComplete
                (() => { Destroy(text.gameObject); });
            text.DOFade(0, 0.4f).SetDelay(1.5f);
            text.text = amount.ToString();
        }
    }

    public void showText(string text, Vector2 position, Text prefab, Color offenseColor, Color offenseOuterColor, Color defenseColor,Color defenseOuterColor)
    {
        foreach (var cam in UiScreenSplitter.Inst.GameCameras)
        {
            // Spawns 80 units past the position in the offense's direction, with x clamped to
            // -10..10. It slides onto position.y over 1 s, leaves 80 units the other way from 3 s
            // to 4 s, and is destroyed at 4 s.
            Text t = this.InstantiateT(prefab, cam.FieldEffectsContainer.transform, new Vector2(Mathf.Clamp(position.x, -10, 10), position.y + 80*Team.Offense.Direction), cam.FieldTextRotation);
            t.text = text;
            
            // Colors depend on whether this camera's team is on offense, so one call shows each
            // side its own pairing.
            t.color = cam.Team.IsOffense ? offenseColor : defenseColor;
            foreach (var outline in t.GetComponents<Outline>())
            {
                outline.effectColor = cam.Team.IsOffense ? offenseOuterColor : defenseOuterColor;
            }
            t.transform.DOMoveY(position.y, 1).SetEase(Ease.OutSine);
            t.transform.DOMoveY(position.y - 80*Team.Offense.Direction, 1).SetEase(Ease.InSine).SetDelay(3);
            Destroy(t.gameObject, 4);
        }
    }

    public void showTouchdown(Vector2 position)
    {   
        // When the team on offense has possession, offense gets the good outline and defense the
        // bad one; otherwise the pairing flips.
        if(Team.Offense == Team.WithPosession)
            showText("Touchdown", position, textPrefab, Color.white, goodColor, Color.white, badColor);
        else
            showText("Touchdown", position, textPrefab, Color.white, badColor, Color.white, goodColor);
    }

    public void showFirstDown(Vector2 position)
    {   
        showText("First Down", position, textPrefab, Color.white, goodColor, Color.white, badColor);
    }

    public void showCompleteMiss(Vector2 position)
    {
        showText("Incomplete", position, textPrefab, Color.white, badColor, Color.white, goodColor);
    }

    public void showCompletion(Vector2 position)
    {
        showText("Completion", position, textPrefab, Color.white, goodColor, Color.white, badColor);
    }

    public void showInterception(Vector2 position)
    {
        showText("Interception", position, textPrefab, Color.white, badColor, Color.white, goodColor);
    }

    public void showDeflected(Vector2 position)
    {
        showText("Incomplete", position, textPrefab, Color.white, badColor, Color.white, goodColor);
    }

    public void showDropped(Vector2 position)
    {
        showText("Incomplete", position, textPrefab, Color.white, badColor, Color.white, goodColor);
    }
    
    /// <summary>
    /// Lays out one icon per unit of quantity in a row and flies each to a fixed screen corner,
    /// giving the item to the team and removing the icon when its shrink finishes.
    /// </summary>
    public void showInventoryItems(Team team, Inventory items, Vector2 position)
    {
        // Clears the tweens kept from the previous call before new ones are added to the same
        // list.
        TweenExtensions.ClearTweens(_inventoryItemTweens, true);
        var itemSizeDelta = 5;
        // Each icon takes 5 units, so 4 items span 20 units.
        var totalSizeDelta = items.TotalQuantity*itemSizeDelta;

        // Centers the row on the position's x but clamps the center so the whole row stays inside
        // the field width. For 4 items the center stays within ±(Field.Width/2 - 10), and xStart
        // is the row's left edge.
        var pos = Mathf.Clamp(position.x, -Field.Width/2f + totalSizeDelta/2f, Field.Width/2f - totalSizeDelta/2f);
        var xStart = pos - totalSizeDelta/2f;
        var looseGearMoveTime = 0.5f;
        var looseGearDelayBetween = 0.3f;
        var looseGearMaskMoveTime = 0.5f;
        var looseGearMaskDelay = 0.5f;
        
        foreach (var cam in UiScreenSplitter.Inst.GameCameras)
        {
            // Only cameras whose team matches the receiving team show icons and trigger
            // AcquireFieldLoot.
            if(cam.Team != team) {continue;}
            // Index runs across all items and all units, so the icons fan out left to right and
            // start 0.3 s apart.
            var index = 0;
            foreach (var item in items.Items)
            {
                for(var i = 0; i < item.Quantity; i++)
                {
                    var uiItem = UiInventoryItemFactory.CreateClickable(item.Item, 1);
                    
                    uiItem.transform.SetParent(cam.FieldEffectsContainer, false);
                    uiItem.GetComponent<RectTransform>().anchorMin = new Vector2(0.5f,0.5f);
                    uiItem.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f,0.5f);
                    uiItem.GetComponent<RectTransform>().anchoredPosition = position;
                    uiItem.GetComponent<RectTransform>().localScale = Vector2.one*0.045f;
                    uiItem.GetComponent<RectTransform>().rotation = cam.transform.localRotation;
                    uiItem.GetComponent<RectTransform>().sizeDelta = new Vector2(130, 113);
                    var scale = Vector3.one*0.045f;
                    // Icon i flies to xStart + 5i, 8 units past the position in the team's
                    // direction. It grows from 0.2x to full scale over 0.5 s after a delay of 0.3i
                    // s.
                    uiItem.transform.DOLocalMove(new Vector3(xStart + index*itemSizeDelta, position.y + team.Direction*8,-10), looseGearMoveTime).SetDelay(index*looseGearDelayBetween).AddTo(_inventoryItemTweens);
                    uiItem.transform.localScale = scale*0.2f;
                    uiItem.transform.DOScale(scale, looseGearMoveTime).SetDelay(index*looseGearDelayBetween).AddTo(_inventoryItemTweens);
                    // After arriving and waiting a further 0.5 s, the icon moves to the point 10
                    // units along the ray through screen pixel (100, top of this camera's
                    // viewport) and shrinks to 0.1x. For example, icon 2 starts leaving at 0.6 +
                    // 0.5 + 0.5 = 1.6 s.
                    uiItem.transform.DOMove(cam.InnerCamera.ScreenPointToRay(new Vector2(100, cam.InnerCamera.rect.yMax * Screen.height)).GetPoint(10), looseGearMaskMoveTime).SetDelay(index*looseGearDelayBetween + looseGearMoveTime + looseGearMaskDelay).AddTo(_inventoryItemTweens);
                    uiItem.transform.DOScale(scale*0.1f, looseGearMaskMoveTime).SetDelay(index*looseGearDelayBetween + looseGearMoveTime + looseGearMaskDelay).AddTo(_inventoryItemTweens, () =>
                    {
                        team.AcquireFieldLoot(uiItem.Item);
                        Destroy(uiItem.gameObject);
                    });
                
                    index++;
                }    
            }            
        }        
    }
}
