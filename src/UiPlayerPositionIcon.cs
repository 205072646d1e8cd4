/*
 * Abstract icon that reports formation-position clicks and accepts editor-set positions.
 */
using System;
using UnityEngine;

public abstract class UiPlayerPositionIcon : MonoBehaviour
{
    public abstract event Action<int> OnFormationPositionClick;

    public abstract void SetFromEditor(string position);
}
