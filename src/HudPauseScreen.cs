/*
 * Runs the in-match pause panel: Activate freezes game time and hides the pause button, and
 * Deactivate restores both. Resume hides the panel and raises OnResumeClicked, and Quit logs an
 * analytics event and returns to the menus. Debug builds add cloned buttons that force a win or a
 * loss on the HUD's team.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HudPauseScreen : MonoBehaviour
{
    [SerializeField] private RectTransform _buttonContainer;
    [SerializeField] FtButton _resumeButton;
    [SerializeField] FtButton _quitButton;
    [SerializeField] FtButton _pauseButton;
    [SerializeField] TutorialScreen _tutorialScreen;

    public event Action OnResumeClicked;

    /// <summary>
    /// Gives the HUD's team touchdowns until its drive target is met; with 0 stars ("Lose") it
    /// fails drives past the allowance instead.
    /// </summary>
    private void ForceWin(int stars)
    {
        // Team comes from the HudRoot above this panel, so the panel must sit under one.
        var t = GetComponentInParent<HudRoot>().Team;
        // Records failures until the count passes the allowance; with 2 allowed and 0 failed,
        // three failures are recorded.
        while (stars == 0 && t.FailedDrives <= t.FailedDrivesAllowed)
        {
            t.RecordDriveFailed();
        }
        // Any positive star count takes this path; the value beyond zero does not change what
        // happens.
        while (stars > 0 && t.SuccessfulDrives < t.SuccessfulDrivesRequired)
        {
            Team.setOffense(t);
            Match.Inst.ProcessTouchdown();
        }

        // In the tutorial, the tutorial screen is also completed so that flow finishes too.
        if (MatchLaunchParams.Inst.Stage.MatchType.IsTutorial)
        {
            _tutorialScreen.ForceCompletion();
        }
    }

    private void Awake()
    {
        // ResumeClicked is registered before AddButton clones _resumeButton; the clone then clears
        // its listeners and attaches only its own action.
        _resumeButton.onClick.AddListener(ResumeClicked);
        _quitButton.onClick.AddListener(QuitClicked);

        if (Debug.isDebugBuild)
        {
            AddButton("Win 1 Star", () =>
            {
                ForceWin(1);
                Deactivate();
            });
            AddButton("Win 2 Star", () =>
            {
                ForceWin(2);
                Deactivate();
            });
            AddButton("Win 3 Star", () =>
            {
                ForceWin(3);
                Deactivate();
            });
            AddButton("Lose", () =>
            {
                ForceWin(0);
                Deactivate();
            });
        }
    }

    private void ResumeClicked()
    {
        Deactivate();
        if (OnResumeClicked != null)
        {
            OnResumeClicked();
        }
    }

    private void QuitClicked()
    {
        Analytics.LogEvent("Match", "Quit");
        Launcher.Inst.LaunchMenus();
    }

    public void Activate()
    {
        gameObject.SetActive(true);
        Time.timeScale = 0;
        _pauseButton.gameObject.SetActive(false);
    }

    public void Deactivate()
    {
        // Time is restored before the panel hides itself, mirroring Activate in reverse.
        Time.timeScale = 1;
        _pauseButton.gameObject.SetActive(true);
        gameObject.SetActive(false);
    }

    private FtButton AddButton(string label, Action onClick)
    {
        // Debug buttons copy the resume button's look and layout.
        var newBtn = GameObject.Instantiate(_resumeButton);
        // Passing false keeps the clone's local layout values under the container.
        newBtn.transform.SetParent(_buttonContainer, false);
        newBtn.onClick.RemoveAllListeners();
        newBtn.onClick.AddListener(() =>
        {
            onClick();
        });

        newBtn.GetComponentInChildren<Text>().text = label;

        return newBtn;
    }
}
