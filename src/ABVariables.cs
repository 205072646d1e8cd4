/*
 * Holds per-install feature settings as a scene singleton and persists them in PlayerPrefs, so one
 * device keeps the same values across launches. In play mode, Awake keeps only the first instance.
 * Unless overrideFromUnity is set, it then reads each setting from PlayerPrefs, or stores a
 * default when the key is missing; that default is random on a first run. The chosen win split is
 * pushed into the match types, and Values exposes the defaults recorded on this launch.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
    
[ExecuteInEditMode]
public class ABVariables : MonoBehaviour
{
    #pragma warning disable 649
    [SerializeField]
    private bool _isStaminaEnabled;
    [SerializeField]
    private bool _enableTutorialDialogs;

    // Score Disalay
    [SerializeField]
    private ScoreDisplayMode _scoreDisplayMode;

    [SerializeField]
    private ScoresRequiredForWinSplits _scoresRequiredForWin;

    [SerializeField]
    private bool overrideFromUnity;

    #pragma warning restore 649


    public static ABVariables Inst { get; private set; }

    public bool IsStaminaEnabled { get { return _isStaminaEnabled; } }
    public bool EnableTutorialDialog { get { return _enableTutorialDialogs; } }
    public ScoreDisplayMode ScoreDisplayMode { get { return _scoreDisplayMode; } }

    private Dictionary<string, string> _values = new Dictionary<string, string>();

    /// <summary>
    /// Returns the stored value when the key exists. Otherwise it writes defaultVal to both
    /// PlayerPrefs and _values, so only keys created on this launch appear in Values. Enum.Parse
    /// throws if the stored string is not a member name of TEnum.
    /// </summary>
    private TEnum GetAndRecordEnum<TEnum>(string key, TEnum defaultVal) where TEnum : struct
    {
        

        if (PlayerPrefs.HasKey(key))
        {
            return (TEnum)Enum.Parse(typeof(TEnum), PlayerPrefs.GetString(key));
        }
        else
        {
            _values[key] = defaultVal.ToString();
            PlayerPrefs.SetString(key, defaultVal.ToString());
            return defaultVal;
        }
    }

    private bool GetAndRecordBool(string key, bool defaultVal) {
            

        if (PlayerPrefs.HasKey(key))
        {
            // Bools are stored as ints, and any stored value above zero reads as true.
            return PlayerPrefs.GetInt(key) > 0;
        }
        else
        {
            _values[key] = defaultVal.ToString();
            PlayerPrefs.SetInt(key, defaultVal ? 1 : 0);
            return defaultVal;
        }
    }


    public void Awake()
    {
        // ExecuteInEditMode also runs this in the editor, where it only registers the instance and
        // skips persistence and seeding.
        if (!Application.isPlaying)
        {
            Inst = this;
            return;
        }

        if (Inst != null)
        {
            Destroy(gameObject); 
            return;
        }
        Inst = this;

        _values.Clear();
        DontDestroyOnLoad(gameObject);
        var startTime = DateTime.Now;
        UnityEngine.Random.seed = (int)startTime.Ticks;
        var firstRun = Analytics.IsFirstRun;

 
        if (!overrideFromUnity)
        {
            _isStaminaEnabled = true;
            _enableTutorialDialogs = false;
            _scoreDisplayMode = GetAndRecordEnum("ScoreDisplayMode2", firstRun ? RandomUtil.ForEnum<ScoreDisplayMode>() : ScoreDisplayMode.Footballs);
            _scoresRequiredForWin = GetAndRecordEnum("ScoresForWin", firstRun ? RandomUtil.ForEnum<ScoresRequiredForWinSplits>() : ScoresRequiredForWinSplits.Score3);

        }
        // The enum's numeric value becomes the touchdown count for all three match types.
        MatchType.TwoPlayer.TouchdownsRequiredForWin = MatchType.Easy.TouchdownsRequiredForWin = MatchType.Medium.TouchdownsRequiredForWin = (int)_scoresRequiredForWin;
        PlayerPrefs.Save();

    }

    public Dictionary<string, string> Values
    {
        get 
        {
            // Returns a copy, so callers cannot alter the recorded values.
            return new Dictionary<string, string>(_values);
        }
    }

    public void Update()
    {
        if (!Application.isPlaying)
        {
            Inst = this;
        }
    }
}
