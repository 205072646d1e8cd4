/*
 * Lays out a formation's position icons. Each child's name is parsed as a member of the
 * formation's position enum to get its index. In edit mode, Update keeps exactly one icon under
 * each child, cloning the template when needed, and labels it with the position abbreviation. At
 * play time, Awake hides the template and routes every icon's click into
 * OnFormationPositionClicked.
 */
using System;
using UnityEngine;

[ExecuteInEditMode]
public class UiFormation : MonoBehaviour {

    [SerializeField] UiPlayerPositionIcon _template;
    [SerializeField] FormationEnum _formation;

    public FormationEnum Formation { get { return _formation; } }

    public event Action<int> OnFormationPositionClicked;

    private void FormationPositionClicked(int index) {
        if (OnFormationPositionClicked != null) {
            OnFormationPositionClicked(index);
        }
    }

    public T IconForPosition<T>(int position) {
        for (int i = 0; i < transform.childCount; i++) {
            var child = transform.GetChild(i);
            // Enum.Parse throws if a child's name isn't a member of the enum, and the call here
            // throws for a formation with no mapped enum type.
            var childIndex = (int)Enum.Parse(FormationToEnumType(_formation), child.name);
            if (childIndex == position) {
                // Only the first grandchild is searched, which matches the one-icon-per-child
                // layout that Update keeps.
                return child.GetChild(0).GetComponent<T>();
            }
        }
        // Reached when no child's name parses to the requested position.
        throw new UnityException("unable to find position: " + position);
    }

    private void Awake() {
        if (Application.isPlaying) {
            _template.gameObject.SetActive(false);
            for (int i = 0; i < transform.childCount; i++) {
                var child = transform.GetChild(i);

                child.GetChild(0).GetComponent<UiPlayerPositionIcon>().OnFormationPositionClick += FormationPositionClicked;
            }
        }
    }

    private void Update() {
        if (!Application.isPlaying) {
            // invoked from within the editor
            for (int i = 0; i < transform.childCount; i++) {
                var child = transform.GetChild(i);

                // A child with zero or several children is emptied and refilled with a single
                // template clone, so GetChild(0) below always exists.
                if (child.childCount != 1) {
                    child.ClearChildren();
                    var newIcon = Instantiate<UiPlayerPositionIcon>(_template);
                    newIcon.transform.SetParent(child, false);
                }

                var icon = child.GetChild(0).GetComponent<UiPlayerPositionIcon>();

                var index = (int)Enum.Parse(FormationToEnumType(_formation), child.name);
                icon.SetFromEditor(FormationManager.Position(_formation, index).abbreviation);
            }
        }
    }

    /// <summary>
    /// Only these two formations map to position enums. Any other formation makes every parse in
    /// this class throw.
    /// </summary>
    private Type FormationToEnumType(FormationEnum formation) {
        switch (formation) {
            case FormationEnum.SingleBack_Seven:
                return typeof(FormationSingleBack_7);
            case FormationEnum.ThreeFour_Seven:
                return typeof(Formation34_7);
            default:
                throw new UnityException("unknown type: " + formation);
        }
    }
}
