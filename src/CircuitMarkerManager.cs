/*
 * Singleton MonoBehaviour that also runs in the editor. It maps each city id to a StageMarker
 * found among its children, including inactive ones. It draws dotted arcs between consecutive
 * cities of a circuit with pooled dash transforms and animates them with DOTween. In play mode,
 * Awake builds the map and hides every marker, and callers then reveal circuits or progress with
 * staggered delays. In edit mode, Update redraws every circuit each frame: it releases the pools,
 * draws from them again, then destroys whatever was not reused.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using UniRx;

[ExecuteInEditMode]
public class CircuitMarkerManager : MonoBehaviour {

	public static CircuitMarkerManager Inst { get; private set; }
	
	[SerializeField]
	private Transform _cityContainer;
	[SerializeField]
	private Transform _mapDashContainer;
	[SerializeField]
	private MapCamera _mapCamera;
	[SerializeField]
	private Transform _mapDashPrefab;
	[SerializeField]
	private Transform _inactiveMapDashPrefab;
	[SerializeField]
	private Camera _billboardCamera;

	private ObjectPool<Transform> _dashPool;
	private ObjectPool<Transform> _inactiveDashPool;

	/// <summary>
	/// Filled only by InitCityToMarker; every lookup by city id throws KeyNotFoundException for a
	/// city with no marker.
	/// </summary>
	private Dictionary<CityEnum, StageMarker> _cityToMarker = new Dictionary<CityEnum, StageMarker>();

	/// <summary>
	/// Builds a new stream on each get, folding every marker's click observable into one merge that
	/// starts from an empty observable; markers added later are not in an already-fetched stream.
	/// </summary>
	public IObservable<City> OnCityClick {
		get { 
			return TransformExtensions.GetComponentsInChildrenIncludingInactive<StageMarker>(this).Aggregate(
				Observable.Empty<City>(), 
				(observable, marker) => Observable.Merge(observable, marker.OnCityClicked)
			);
		} 
	}

	/// <summary>
	/// Pools and dashes are set up before the singleton check, so a second instance still clears
	/// the dash container before it throws.
	/// </summary>
	void Awake () {
		InitPools();
		ClearMapDashes();
		
		if (Inst != null)
		{
			throw new UnityException("Instance already created");
		}
		Inst = this;
		
		if (Application.isPlaying)
		{
			InitCityToMarker();
			HideCircuits();
		}
	}

	void InitPools()
	{
		_dashPool = new ObjectPool<Transform>(_mapDashPrefab);
		_inactiveDashPool = new ObjectPool<Transform>(_inactiveMapDashPrefab);
	}

	void InitCityToMarker()
	{
		_cityToMarker.Clear();
		foreach (var marker in TransformExtensions.GetComponentsInChildrenIncludingInactive<StageMarker>(this))
		{
			// A duplicate is logged and then overwritten, so the last marker found for an id wins.
			if (_cityToMarker.ContainsKey(marker.City.Id))
			{
				Debug.LogError("Duplicate stage marker " + marker.name + " already had " + _cityToMarker[marker.City.Id].name, marker);
			}
			_cityToMarker[marker.City.Id] = marker;
		}
		
		// Cities without a marker are only logged; drawing them later throws on the dictionary
		// lookup.
		foreach (var city in StageManager.Inst.AllCities)
		{
			if (!_cityToMarker.ContainsKey(city.Id))
			{
				Debug.LogError("Missing CityMarker for " + city.Name);
			}
		}
	}

    public void ClearMapDashes()
	{
        // Each dash's tweens are forced to finish, with callbacks, before its children are
        // removed.
        foreach (var dash in _mapDashContainer.GetChildren<Transform>())
		{
			dash.DOCompleteWithCallbacks();
		}
		_mapDashContainer.ClearChildren();
	}

	public void HideCircuits()
	{
		foreach (var marker in _cityToMarker.Values)
		{
			marker.Hide();
		}
	}
	
	private StageMarker CityMarker(City city)
	{
		return _cityToMarker[city.Id];
	}

    private Vector3 CityDepartingPos(City city)
    {
        return _cityToMarker[city.Id].DepartingPosition;
    }

    private Vector3 CityLandingPos(City city)
    {
        return _cityToMarker[city.Id].LandingPosition;
    }

    public Vector3 CityPos(City city)
    {
        return _cityToMarker[city.Id].transform.localPosition;
    }

    public Sprite CityIcon(City city)
    {
        return _cityToMarker[city.Id].Icon;
    }
	
	public float RegionCameraDistance(StateRegion region)
	{
		return _mapCamera.RegionCameraDistance(region);
	}

	/// <summary>
	/// Every leg is drawn at once in the active style, with no animation; the first city has no
	/// incoming leg.
	/// </summary>
	public void DrawFullCircuit(Circuit circuit, DifficultyEnum difficulty)
	{
		foreach (var city in circuit.Cities)
		{
			if (!city.IsFirstCity)
			{
				DrawMapLineToCity(city, 0f, 0f, true, false);
			}
		}
	}

	/// <summary>
	/// City n of the circuit is shown at circuitDelay + 0.3n, and its incoming line starts 0.33 s
	/// earlier and takes 0.3 s. Example: third city (n = 2) with circuitDelay 0 shows at 0.6; its
	/// line runs from 0.27 to 0.57.
	/// </summary>
	public void DrawCircuit(TeamData team, Circuit circuit, DifficultyEnum difficulty, float circuitDelay = 0)
	{
		var cityInCircuit = 0;
		foreach (var city in circuit.Cities)
		{
			var showDuration = 0.3f;
			var delay = (showDuration * cityInCircuit) + circuitDelay;
			CityMarker(city).Show(team, difficulty, delay, true, _billboardCamera);
			
			DrawMapLineToCity(city, delay - showDuration * 1.1f, showDuration, team.IsPlayable(city, difficulty), true);
			
			cityInCircuit++;
		}
	}

    /// <summary>
    /// Redraws the played city's marker with its previous star count; only a newly completed stage
    /// with a following city also draws the leg over 1 s and shows that next city's marker at delay
    /// + 1.1 with 0 stars.
    /// </summary>
    public void DrawStageProgress(TeamData team, StageProgressEvent progress, float delay)
	{
        CityMarker(progress.Stage.City).Show(team, progress.Stage.Difficulty, progress.PrevCityStars, delay, false, _billboardCamera);

        var drawTime = 1f;

        if (progress.IsNewlyCompleted && progress.Stage.City.HasNextCity)
		{
            var city = progress.Stage.City.NextCity;
            CityMarker(city).Show(team, progress.Stage.Difficulty, 0, delay + drawTime * 1.1f, true, _billboardCamera);
			DrawMapLineToCity(city, delay, drawTime, team.IsPlayable(city, progress.Stage.Difficulty), true);
		}
	}

    /// <summary>
    /// Places a dash every 1.5 units along the arc from the previous city's departing point to this
    /// city's landing point. dashCount stays fractional, so distance 6 gives i = 0..3 at progress
    /// 0, 0.25, 0.5 and 0.75, while 6.3 gives i = 0..4; the landing point itself gets no dash.
    /// </summary>
    private void DrawMapLineToCity(City city, float delay, float drawTime, bool active, bool animate)
	{
		if (city.IsFirstCity) return;

        var start = CityDepartingPos(city.PrevCity);
        var end = CityLandingPos(city);

		var dashJump = 1.5f;

		var distance = Vector3.Distance(start, end);
		var dashCount = (distance / dashJump);

		for (int i = 0; i < dashCount; i += 1)
		{
			var progressToGo = i / dashCount;
			var pos = ArcPosition(start, end, progressToGo);
			// Active and inactive legs come from different pools; each dash faces the billboard
			// camera and is turned along the leg's direction.
			var newDash = (active ? _dashPool : _inactiveDashPool).Instantiate(_mapDashContainer, pos, _billboardCamera.transform.rotation * Mathq.QuaternionFromDirection(end - start));

			if (animate && active)
			{
				// Animated dashes start at zero scale and grow to the prefab scale.
				newDash.transform.localScale = Vector3.zero;

				// A dash at progress p starts growing at delay + p × drawTime, so the line appears
				// to travel from start to end.
				var delayForThisDash = delay + Mathf.Lerp(0f, drawTime, progressToGo);

				var scaleMult = 5f;
				
				// Each dash grows over five times its share of drawTime, so several grow at once;
				// with drawTime 1 and 4 dashes, each takes 1.25 s.
				newDash.transform.DOScale(_mapDashPrefab.localScale, (drawTime / dashCount * scaleMult)).SetDelay(delayForThisDash);
			}
		}
	}

    public void PulseStage(City city)
    {
        CityMarker(city).DoPulse();
    }

	/// <summary>
	/// Lifts a point on the straight line into a parabolic bump. Offset z is 0 at both ends, 0.6 ×
	/// radius at the quarter points and 0.8 × radius at the midpoint.
	/// </summary>
	Vector3 ArcPosition(Vector3 start, Vector3 end, float progress)
	{
        Vector3 center = Vector3.Lerp(start, end, 0.5f);
        Vector3 pointOnLine = Vector3.Lerp(start, end, progress);

		var distanceFromCenter = Vector3.Distance(pointOnLine, center);
		
		var fullDistance = Vector3.Distance(start, end);
		var radius = fullDistance / 2f;

		// fake circle formula
		var zNegation = 0.8f;
		var z = (1f - Mathf.Pow(1f - (radius - distanceFromCenter) / radius, 2)) * radius * zNegation;

        // Subtracting z moves the arc toward negative z.
        return pointOnLine - new Vector3(0f, 0f, z);
	}
	
	/// <summary>
	/// Edit mode only: each frame releases every pooled dash, redraws all circuits from the pools,
	/// then destroys the pooled dashes left unused.
	/// </summary>
	void Update() {
        if (!Application.isPlaying)
		{
			// Inst gets reset when recompiling so there must be some old version connected to the ui
			if (Inst == null)
			{
				Awake();
			}
			
		    _dashPool.ReleaseAll();
            _inactiveDashPool.ReleaseAll();

			// maps dont load until circuits are loaded
			InitCityToMarker();
            foreach (var circuit in StageManager.Inst.Circuits)
			{
                DrawFullCircuit(circuit, DifficultyEnum.Normal);
			}

            _dashPool.DestroyUnused();
            _inactiveDashPool.DestroyUnused();


		}
	}
	
	/// <summary>
	/// Clearing Inst lets a later instance pass the check in Awake.
	/// </summary>
	void OnDestroy()
	{
		Inst = null;
	}
}
