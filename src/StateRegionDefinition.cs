/*
 * Holds a group of state transforms and, whenever the group is set, computes the rectangle
 * covering their sprites.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class StateRegionDefinition
{
  public Rect Bounds { get; private set; }

  private List<Transform> _states;

  public List<Transform> States
  {
    get { return _states; }

    set
    {
      _states = value;

      // Each state's first child must have a SpriteRenderer. The min and max run over world-space
      // sprite bounds, and an empty list makes Min throw.
      var min =
        new Vector2(States.Min(s => s.GetChild(0)
                                     .GetComponent<SpriteRenderer>()
                                     .bounds.min.x),
                    States.Min(s => s.GetChild(0)
                                     .GetComponent<SpriteRenderer>()
                                     .bounds.min.y));

      var max =
        new Vector2(States.Max(s => s.GetChild(0)
                                     .GetComponent<SpriteRenderer>()
                                     .bounds.max.x),
                    States.Max(s => s.GetChild(0)
                                     .GetComponent<SpriteRenderer>()
                                     .bounds.max.y));

      // The corners are converted into the first state's parent space, so Bounds is expressed in
      // that space.
      var localMin = _states[0].parent.InverseTransformPoint(min);
      var localMax = _states[0].parent.InverseTransformPoint(max);

      Bounds = new Rect(localMin.x,
                        localMin.y,
                        localMax.x - localMin.x,
                        localMax.y - localMin.y);
    }
  }
}
