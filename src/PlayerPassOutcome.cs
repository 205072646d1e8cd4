/*
 * Mutable record of a pass result, with the targeted player and the defender.
 */
using UnityEngine;

public class PlayerPassOutcome {
  public PlayerPassOutcome() {}

  public PassOutcomeEnum passOutcome {get;set;}
  public Player targetedPlayer {get;set;}
  public Player defender {get;set;}
}
