/*
 * Holds inspector-set tuning for a match and exposes it read-only through a static Inst assigned
 * in Awake, which also applies the time scale. A later instance simply replaces the earlier one.
 * Match reads the time scale, clock length, intro skipping and restart flag from here.
 */
using UnityEngine;

public class MatchConstants : MonoBehaviour
{
    [SerializeField]
    private bool _autoRecallLastPlay;

    [SerializeField]
    private bool _restartAfterEachPlay;

    [SerializeField]
    private bool _enableFogOfWar;

    [SerializeField]
    private float _timeScale;

    /// <summary>
    /// Seconds the play clock restarts from at each PreLiningUp.
    /// </summary>
    [SerializeField]
    private float _playClockTotal;

    [SerializeField]
    private bool _skipIntros;

    void Awake()
    {
        Inst = this;

        Time.timeScale = _timeScale;
    }

    public static MatchConstants Inst { get; private set; }

    public bool AutoRecallLastPlay { get { return _autoRecallLastPlay; } }

    public bool RestartAfterEachPlay { get { return _restartAfterEachPlay; } }

    public bool EnableFogOfWar { get { return _enableFogOfWar; } }

    public float TimeScale { get { return _timeScale; } }

    public float PlayClockTotal { get { return _playClockTotal; } }

    public bool SkipIntros { get { return _skipIntros; } }
}
