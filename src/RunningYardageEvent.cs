/*
 * Mutable record of the yards gained by one running player.
 */
using UnityEngine;

public class RunningYardageEvent {
  public RunningYardageEvent() {}

  public Player Runner { get; set; }
  public float Yards { get; set; }
}
