/*
 * Wires the account screen in Start. The name text follows the team's reactive name, and the name
 * button opens an input box whose non-null entry becomes the new name. Back transitions out to the
 * right, and two further buttons open the ad test suite or throw a test exception. In debug builds
 * only, the debug section shows team info and offers a Normal-difficulty stage dropdown with a
 * launch button that starts a match on the chosen stage.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MiniJSON;
using System.Linq;
using Heyzap;
using UniRx;

public class UiAccountScreen : UiScreen {

	[SerializeField]
	private Text _teamName;

	[SerializeField]
	private FtButton _teamNameButton;

	[SerializeField]
	private UiRoot _uiRoot;

	[SerializeField]
	private FtButton _backButton;

	[SerializeField]
	private Dropdown _launchLevelDropdown;

	[SerializeField]
	private FtButton _launchButton;

	[SerializeField]
	private RectTransform _debugSection;

	[SerializeField]
	private Text _debugInfoText;

	[SerializeField]
	private FtButton _heyZapButton;

	[SerializeField]
	private FtButton _throwExceptionButton;

	void Start () {

		TeamManager.Selected.Name
		.Subscribe(name=>{
			_teamName.text = name;
		})
		.AddTo(this);

		_teamNameButton.OnClickAsObservable()
			.SelectMany(_ => _uiRoot.ShowInputBox("Team Name:", "Save Name", "Team Name",TeamManager.Selected.Name.Value,30,allowCancel:true))
			.Where(newName=>newName != null)
			.Subscribe(newName => {
				TeamManager.Selected.Name.Value = newName;
			})
		.AddTo(this);

		_backButton.OnClickAsObservable ().Subscribe (_ => {
			DeactivateScreen(TransitionOut.ToRight);
			TransitionOutToRight();
		}).AddTo (this);
		
		_heyZapButton.OnClickAsObservable().Subscribe(_=>{
			HeyzapAds.ShowMediationTestSuite();
		}).AddTo(this);
		
		_throwExceptionButton.OnClickAsObservable().Subscribe(_=>{
			throw new ApplicationException("test unhandled exception");
		}).AddTo(this);

		_debugSection.gameObject.SetActive(Debug.isDebugBuild);
		if (Debug.isDebugBuild) {
			var names = StageManager.Inst.GetDropdownNames (DifficultyEnum.Normal);
			_launchLevelDropdown.options = names.Select(n=>new Dropdown.OptionData(n)).ToList();

			// Starts at the first entry, which the dropdown shows until its value changes.
			Stage selectedStage = StageManager.Inst.StageForIndex(DifficultyEnum.Normal, 0);
			_launchLevelDropdown.onValueChanged.AsObservable().Subscribe (v => {
				// The dropdown index picks the stage directly, so option order must match
				// StageForIndex's indexing for Normal.
				selectedStage = StageManager.Inst.StageForIndex(DifficultyEnum.Normal,v);
			}).AddTo (this);

			_launchButton.OnClickAsObservable().Subscribe(_=>{
				Launcher.Inst.LaunchWithTeamProgress(selectedStage,StageManager.Inst.AllStages(DifficultyEnum.Elite).First(), DifficultyEnum.Normal,LaunchMode.Match,TutorialDirectLaunchPhase.First, false, CityEnum.C1_Pittsburgh);
			}).AddTo (this);

			_debugInfoText.text = TeamManager.Selected.GetDebugInfoString ();

		}
	}
}
