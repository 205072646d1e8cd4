/*
 * Binds the skills, stats and gear buttons to their PlayerTabsEnum values through RegisterTab when
 * the object wakes.
 */
using UnityEngine;

public class UiPlayerTabs : UiTabs<PlayerTabsEnum>
{
    [SerializeField] FtButton _skillsButton;
    [SerializeField] FtButton _statsButton;
    [SerializeField] FtButton _gearButton;

    public void Awake()
    {
        RegisterTab(PlayerTabsEnum.Skills, _skillsButton);
        RegisterTab(PlayerTabsEnum.Stats, _statsButton);
        RegisterTab(PlayerTabsEnum.Gear, _gearButton);
    }
}
