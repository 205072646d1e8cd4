/*
 * Lists the start-up modes: persisted state, a match, or a menu.
 */
using UnityEngine;

public enum LaunchMode {
    Persisted,
    PersistedFirstrun,
    Match,
    Menus_Home,
    Menus_Victory,
    Menus_Loss
}
