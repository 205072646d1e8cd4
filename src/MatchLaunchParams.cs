/*
 * Carries launch settings across scene loads as a persistent singleton; Match reads Stage in its
 * Start.
 */
using UnityEngine;

public class MatchLaunchParams : MonoBehaviour
{
    public static MatchLaunchParams Inst { get; private set; }

    private TutorialDirectLaunchPhase? _tutorialPhase;

    public TutorialDirectLaunchPhase TutorialPhase
    {
        // An unset phase reads as First.
        get { return _tutorialPhase ?? TutorialDirectLaunchPhase.First; }
        set { _tutorialPhase = value; }
    }

    public Stage Stage { get; set; }

    public FormationEnum OffenseFormation { get; set; }


    void Awake()
    {
        // Any later copy destroys itself, so the first instance and its settings survive reloads.
        if (Inst != null)
        {
            Destroy(gameObject);
            return;
        }
        Inst = this;
        DontDestroyOnLoad(gameObject);
    }
}
