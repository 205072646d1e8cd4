/*
 * Shows a stage's intro tutorial. If the launch parameters name any intro, the match is paused for
 * the tutorial, and two specific intro values also show a message box.
 */
using UnityEngine;
using UniRx;

public class StageIntro : MonoBehaviour
{
    [SerializeField]
    private HudRoot _hudRoot;

    void Start ()
    {
        var introPref = MatchLaunchParams.Inst.Stage.StageIntro;
        // Any non-null intro pauses the match, even one neither branch below handles, which gets
        // no message box.
        if (introPref != null)
        {
            Match.Inst.PauseForTutorial();
        }

        if (introPref == StageIntroEnum.TeIntro)
        {
            // AddTo ties the subscription to this component, so it is disposed when the GameObject
            // is destroyed.
            _hudRoot.ShowMessageBox("You're going to need your Tight End on this one.", "See if he can catch this rocket").Subscribe().AddTo(this);
        }
        else if (introPref == StageIntroEnum.RbExpIntro)
        {
            _hudRoot.ShowMessageBox("Your Running Back lines up behind your QB.  Try giving him a few snaps.", "Nothing can stop us now.").Subscribe().AddTo(this);
        }
    }
}
