/*
 * Mutable record of a completed pass: passer, receiver and yards gained.
 */
using UnityEngine;

public class PassingCompletionEvent {
  public PassingCompletionEvent() {}

  public Player From { get; set; }
  public Player To { get; set; }
  public float Yards { get; set; }
}
