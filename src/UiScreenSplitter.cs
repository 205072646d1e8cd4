/*
 * Configures the match cameras and HUDs at start: player 1's camera and HUD get the team chosen
 * for user 1 and a 1600x900 reference resolution. In split-screen matches it clones the camera,
 * field effects container and HUD for the opponent team. Player 1 gets the bottom half of the
 * screen and player 2 the top half, rotated 180 degrees, and the reference height is doubled.
 * Afterwards GameCameras lists one or two cameras, and Inst holds the last instance to wake.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiScreenSplitter : MonoBehaviour {
    public static UiScreenSplitter Inst { get; private set; }

    [SerializeField] GameCamera _player1Camera;
    GameCamera _player2Camera;
    [SerializeField] InputManager _player1Hud;
    InputManager _player2Hud;

    public List<GameCamera> GameCameras { get; private set; }


    void Awake() {
        // Set in Awake, before any Start runs; GameCameras, by contrast, stays null until this
        // component's Start.
        Inst = this;
    }

    void Start() {
        GameCameras = new List<GameCamera>();

        // Setup Player 1
        var team = Team.Get(MatchLaunchParams.Inst.Stage.User1HomeAway);
        _player1Hud.team = team;
        _player1Camera.Team = team;
        _player1Camera.gameObject.SetActive(true);
        _player1Hud.GetComponent<HudRoot>().Team = team;
        _player1Camera.HudRoot = _player1Hud.GetComponent<HudRoot>();
        GameCameras.Add(_player1Camera);
        _player1Hud.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1600, 900);
        _player1Hud.GetComponent<HudRoot>().GameCamera = _player1Camera;

        // Setup for split screen
        if (MatchLaunchParams.Inst.Stage.MatchType.ScreenSetup == ScreenSetup.SplitScreen) {
            _player2Camera = this.InstantiateT(_player1Camera, _player1Camera.name.Replace("1", "2"));
            _player2Camera.Team = team.Opponent;
            _player1Camera.InnerCamera.rect = new Rect(0, 0, 1, 0.5f);
            _player2Camera.InnerCamera.rect = new Rect(0, 0.5f, 1, 0.5f);
            _player2Camera.InnerCamera.transform.rotation = Quaternion.Euler(0, 0, 180);
            _player2Camera.FieldEffectsContainer = this.InstantiateT(_player1Camera.FieldEffectsContainer, _player1Camera.FieldEffectsContainer.name.Replace("1", "2"));
            _player2Camera.FieldEffectsContainer.gameObject.layer = _player2Camera.Team.layer;
            GameCameras.Add(_player2Camera);

            // Add HUD
            _player2Hud = this.InstantiateT(_player1Hud, _player1Hud.name.Replace("1", "2"));
            _player2Hud.GetComponent<HudRoot>().GameCamera = _player2Camera;
            // Only the first HUD's AudioListener stays enabled, since Unity expects a single
            // active listener in a scene.
            _player2Hud.GetComponent<AudioListener>().enabled = false;
            _player2Hud.team = _player2Camera.Team;
            _player2Hud.gameCamera = _player2Camera;
            _player2Hud.transform.GetChild(0).transform.localRotation = Mathq.RotationZ(180);
            _player2Hud.GetComponent<HudRoot>().Team = _player2Camera.Team;
            _player2Camera.HudRoot = _player2Hud.GetComponent<HudRoot>();
            _player1Hud.GetComponent<Canvas>().worldCamera.rect = new Rect(0, 0, 1, 0.5f);
            _player2Hud.GetComponent<Canvas>().worldCamera.rect = new Rect(0, 0.5f, 1, 0.5f);
            _player2Hud.GetComponent<Canvas>().worldCamera.transform.rotation = Quaternion.Euler(0, 0, 180);
            // A height of 1800 split into two half-height viewports leaves 900 per half, matching
            // the single-screen 1600x900.
            _player1Hud.GetComponent<CanvasScaler>().referenceResolution = _player2Hud.GetComponent<CanvasScaler>().referenceResolution = new Vector2(1600, 1800);

        }

        // Fog of war: hide the opponent's layer from each camera
        if (MatchConstants.Inst.EnableFogOfWar) {
            // ANDing with the opponent's inverted layer mask clears only that layer from the
            // culling mask. Player 2's camera exists only in split screen, hence the null check.
            _player1Camera.InnerCamera.cullingMask &= _player1Camera.Team.Opponent.layerMaskInv;
            if (_player2Camera != null) _player2Camera.InnerCamera.cullingMask &= _player2Camera.Team.Opponent.layerMaskInv;
        }
    }
}
