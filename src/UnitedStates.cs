/*
 * Lays out a map of states whose child transforms are moved and colored as a group. The child
 * transforms and their resting local positions are recorded first, then named regions are built
 * from the state fields assigned in the Inspector. One selected region is drawn with its own
 * colors and sorting layers, and everything else gets the base set. Transitions tween each state
 * toward or away from a point, staggered in order of distance. Because of ExecuteInEditMode,
 * Update rebuilds and recolors every frame outside play mode, so Inspector changes show at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[ExecuteInEditMode]
public class UnitedStates : MonoBehaviour
{
    /// <summary>
    /// These fields are used only to build the named region lists. The All region uses the child
    /// list instead.
    /// </summary>
    [SerializeField] private Transform Alabama;
    [SerializeField] private Transform Arizona;
    [SerializeField] private Transform Arkansas;
    [SerializeField] private Transform California;
    [SerializeField] private Transform Colorado;
    [SerializeField] private Transform Connecticut;
    [SerializeField] private Transform Delaware;
    [SerializeField] private Transform Florida;
    [SerializeField] private Transform Georgia;
    [SerializeField] private Transform Idaho;
    [SerializeField] private Transform Illinois;
    [SerializeField] private Transform Indiana;
    [SerializeField] private Transform Iowa;
    [SerializeField] private Transform Kansas;
    [SerializeField] private Transform Kentucky;
    [SerializeField] private Transform Louisiana;
    [SerializeField] private Transform Maine;
    [SerializeField] private Transform Maryland;
    [SerializeField] private Transform Massachusetts;
    [SerializeField] private Transform Michigan;
    [SerializeField] private Transform Minnesota;
    [SerializeField] private Transform Mississippi;
    [SerializeField] private Transform Missouri;
    [SerializeField] private Transform Montana;
    [SerializeField] private Transform Nebraska;
    [SerializeField] private Transform Nevada;
    [SerializeField] private Transform NewHampshire;
    [SerializeField] private Transform NewJersey;
    [SerializeField] private Transform NewMexico;
    [SerializeField] private Transform NewYork;
    [SerializeField] private Transform NorthCarolina;
    [SerializeField] private Transform NorthDakota;
    [SerializeField] private Transform Ohio;
    [SerializeField] private Transform Oklahoma;
    [SerializeField] private Transform Oregon;
    [SerializeField] private Transform Pennsylvania;
    [SerializeField] private Transform RhodeIsland;
    [SerializeField] private Transform SouthCarolina;
    [SerializeField] private Transform SouthDakota;
    [SerializeField] private Transform Tennessee;
    [SerializeField] private Transform Texas;
    [SerializeField] private Transform Utah;
    [SerializeField] private Transform Vermont;
    [SerializeField] private Transform Virginia;
    [SerializeField] private Transform Washington;
    [SerializeField] private Transform WestVirginia;
    [SerializeField] private Transform Wisconsin;
    [SerializeField] private Transform Wyoming;

    /// <summary>
    /// This must be a key that InitializeStates adds, or every lookup through _regions throws
    /// KeyNotFoundException.
    /// </summary>
    [SerializeField] private StateRegion _selectedRegion;

    /// <summary>
    /// These colors go on states outside the selected region. The Region colors below override them
    /// for states inside it.
    /// </summary>
    [SerializeField] private Color BaseColor;
    [SerializeField] private Color LightColor;
    [SerializeField] private Color GlowColor;

    [SerializeField] private Color RegionBaseColor;
    [SerializeField] private Color RegionLightColor;
    [SerializeField] private Color RegionGlowColor;

    public StateRegion SelectedRegion { get { return _selectedRegion; } }
    /// <summary>
    /// _regions is filled in Awake, so calling this earlier throws KeyNotFoundException.
    /// </summary>
    public StateRegionDefinition SelectedRegionDefinition { get { return _regions[_selectedRegion]; } }

    public void SetSelectedRegion(StateRegion value, float transitionOutDelay, float transitionOutTimeScale, float transitionInDelay, float transitionInTimeScale)
    {
        // States are ordered by distance to the old region's center but pushed out around the new
        // center at twice their offset. Both the out and in tweens target the same transforms, so
        // the in delay is what keeps them apart in time.
        TransitionOut(_regions[_selectedRegion].Bounds.center, _regions[value].Bounds.center, transitionOutTimeScale, transitionOutDelay, 2f);
        TransitionIn(_regions[value].Bounds.center, transitionInTimeScale, transitionInDelay);
        // The field is set after the tweens are started, so the out tween above still reads the
        // old center. ColorStates then highlights the new region.
        _selectedRegion = value;
        ColorStates();
    }

    /// <summary>
    /// Combined regions are built with ToList, so they are separate lists filled at initialization.
    /// The All region shares the _states list itself.
    /// </summary>
    private Dictionary<StateRegion, StateRegionDefinition> _regions = new Dictionary<StateRegion, StateRegionDefinition>();

    public StateRegionDefinition RegionDefinition(StateRegion region)
    {
        return _regions[region];
    }

    public StateRegionDefinition FullRegion { get { return _regions[StateRegion.All]; } }

    /// <summary>
    /// The transition methods sort this list in place. Its order, and the order of All's States,
    /// changes after each one.
    /// </summary>
    private List<Transform> _states = new List<Transform>();
    /// <summary>
    /// These are the resting positions taken at initialization. TransitionIn tweens back to them,
    /// and the other moves scale offsets from them.
    /// </summary>
    private Dictionary<Transform, Vector2> _statePositions = new Dictionary<Transform, Vector2>();
    private List<Tween> _tweens = new List<Tween>();

    private void Awake()
    {
        InitializeStates();
    }

    private void InitializeStates()
    {
        // Update calls this every frame in edit mode, so both collections are cleared first.
        // Region entries are simply overwritten by key.
        _states.Clear();
        _statePositions.Clear();

        for (int i = 0; i < this.transform.childCount; i++)
        {
            _states.Add(this.transform.GetChild(i));
            _statePositions[this.transform.GetChild(i)] = this.transform.GetChild(i).localPosition.ToVector2();
        }

        _regions[StateRegion.NewEngland] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Connecticut,
                Maine,
                Massachusetts,
                NewHampshire,
                RhodeIsland,
                Vermont
            }
        };

        _regions[StateRegion.MidAtlantic] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                NewJersey,
                NewYork,
                Pennsylvania
            }
        };

        // The Northeast region joins 6 New England and 3 Mid-Atlantic states into 9 entries.
        _regions[StateRegion.Northeast] = new StateRegionDefinition
        {
            States = _regions[StateRegion.NewEngland].States.Concat(_regions[StateRegion.MidAtlantic].States).ToList()
        };

        _regions[StateRegion.EastNorthCentral] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Illinois,
                Indiana,
                Michigan,
                Ohio,
                Wisconsin
            }
        };

        _regions[StateRegion.WestNorthCentral] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Iowa,
                Kansas,
                Minnesota,
                Missouri,
                Nebraska,
                NorthDakota,
                SouthDakota
            }
        };

        _regions[StateRegion.Midwest] = new StateRegionDefinition
        {
            States = _regions[StateRegion.EastNorthCentral].States.Concat(_regions[StateRegion.WestNorthCentral].States).ToList()
        };

        _regions[StateRegion.SouthAtlantic] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Delaware,
                Florida,
                Georgia,
                Maryland,
                NorthCarolina,
                SouthCarolina,
                Virginia,
                WestVirginia
            }
        };

        _regions[StateRegion.EastSouthCentral] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Alabama,
                Kentucky,
                Mississippi,
                Tennessee
            }
        };

        _regions[StateRegion.WestSouthCentral] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Arkansas,
                Louisiana,
                Oklahoma,
                Texas
            }
        };

        // The South region is 8 + 4 + 4 = 16 states.
        _regions[StateRegion.South] = new StateRegionDefinition
        {
            States =
                    _regions[StateRegion.SouthAtlantic].States.Concat(_regions[StateRegion.EastSouthCentral].States)
                .Concat(_regions[StateRegion.WestSouthCentral].States)
                .ToList()
        };

        _regions[StateRegion.Mountain] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                Arizona,
                Colorado,
                Idaho,
                Montana,
                Nevada,
                NewMexico,
                Utah,
                Wyoming
            }
        };

        // Nevada is listed here and also in Mountain, so West holds 8 + 4 = 12 entries with Nevada
        // twice. ColorStates just colors it twice with the same values.
        _regions[StateRegion.Pacific] = new StateRegionDefinition
        {
            States = new List<Transform>
            {
                California,
                Oregon,
                Washington,
                Nevada
            }
        };

        _regions[StateRegion.West] = new StateRegionDefinition
        {
            States = _regions[StateRegion.Mountain].States.Concat(_regions[StateRegion.Pacific].States).ToList()
        };

        _regions[StateRegion.All] = new StateRegionDefinition
        {
            States = _states
        };
    }

    private void ColorStates()
    {
        // Every state is reset first and the selected region's states are recolored afterward.
        // Swapping these loops would wipe out the highlight. Each state needs children named base,
        // glow and light; if one is missing, Find returns null and the GetComponent call throws.
        foreach (var state in _states)
        {
            state.Find("base").GetComponent<SpriteRenderer>().color = BaseColor;
            state.Find("base").GetComponent<SpriteRenderer>().sortingLayerName = "stateBase";
            state.Find("glow").GetComponent<SpriteRenderer>().color = GlowColor;
            state.Find("glow").GetComponent<SpriteRenderer>().sortingLayerName = "stateGlow";
            state.Find("light").GetComponent<SpriteRenderer>().color = LightColor;
            state.Find("light").GetComponent<SpriteRenderer>().sortingLayerName = "stateLight";
        }
        foreach (var state in _regions[_selectedRegion].States)
        {
            state.Find("base").GetComponent<SpriteRenderer>().color = RegionBaseColor;
            state.Find("base").GetComponent<SpriteRenderer>().sortingLayerName = "stateBaseSelected";
            state.Find("glow").GetComponent<SpriteRenderer>().color = RegionGlowColor;
            state.Find("glow").GetComponent<SpriteRenderer>().sortingLayerName = "stateGlowSelected";
            state.Find("light").GetComponent<SpriteRenderer>().color = RegionLightColor;
            state.Find("light").GetComponent<SpriteRenderer>().sortingLayerName = "stateLightSelected";
        }
    }

    private void Update()
    {
        // In play mode this returns at once, and the setup done in Awake stands.
        if (Application.isPlaying) return;

        InitializeStates();
        ColorStates();
    }

    public void TransitionIn(Vector2 startAt, float effectTimeScale = 1f, float delay = 0f)
    {
        // The comparator never returns 0 and puts nearer states first. Each tween lasts 0.7 ×
        // scale seconds, and each next state starts 0.02 × scale seconds later. With scale 1, the
        // state at index 9 starts 0.18 s after the given delay.
        _states.Sort((a, b) => (_statePositions[a] - startAt).sqrMagnitude > (_statePositions[b] - startAt).sqrMagnitude ? 1 : -1);
        foreach (var state in _states)
        {
            state.DOLocalMove(_statePositions[state], 0.7f * effectTimeScale).SetEase(Ease.OutQuad).SetDelay(delay).CoordinateWithOthers(_tweens);
            delay += 0.02f * effectTimeScale;
        }
    }

    public void MoveOut(Vector2 endAt)
    {
        // All moves happen at once, so sorting only reorders _states. For example, with rest (3,0)
        // and endAt (1,0), the state lands at (2,0) × 2.5 + (1,0) = (6,0).
        _states.Sort((a, b) => (_statePositions[a] - endAt).sqrMagnitude > (_statePositions[b] - endAt).sqrMagnitude ? 1 : -1);
        foreach (var state in _states)
        {
            state.localPosition = (_statePositions[state] - endAt) * 2.5f + endAt;
        }
    }

    public void TransitionOut()
    {
        // This sorts by and centers on the selected region's center, with an outScale of 30 that
        // throws states far off. A state resting 1 unit from the center ends 30 units from it.
        TransitionOut(_regions[_selectedRegion].Bounds.center, _regions[_selectedRegion].Bounds.center, 1f, 0, 30);
    }

    private void TransitionOut(Vector2 sortByDistanceTo, Vector2 centerOn, float effectTimeScale = 1f, float delay = 0f, float outScale = 2f)
    {
        // States are ordered by one point and scaled around another. For example, rest (2,1) with
        // centerOn (0,1) and outScale 2 moves to (2,0) × 2 + (0,1) = (4,1).
        _states.Sort((a, b) => (_statePositions[a] - sortByDistanceTo).sqrMagnitude > (_statePositions[b] - sortByDistanceTo).sqrMagnitude ? 1 : -1);
        foreach (var state in _states)
        {
            // InQuad starts slowly and speeds up, while TransitionIn uses OutQuad, so states leave
            // slowly and arrive slowing down.
            state.DOLocalMove((_statePositions[state] - centerOn) * outScale + centerOn, 0.7f * effectTimeScale).SetEase(Ease.InQuad).SetDelay(delay).CoordinateWithOthers(_tweens);
            delay += 0.02f * effectTimeScale;
        }
    }
}
