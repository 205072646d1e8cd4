/*
 * Assigns and reassigns AI defender tasks for one team. When the match reaches the lined-up stage,
 * InitPlayers hands out a scheme chosen from the stage's defense formation and then signals
 * OnAfterAssignments. During the play, Update offers every defender a new task each frame, based
 * on who holds the ball. The chance is scaled by frame time and distance, so nearer defenders tend
 * to react first. AiPlayer calls back into WarnBlownCoverage when a mark slips away, and the
 * receiver is then handed to a suitable downfield teammate.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UniRx;

// Contains logic for assigning plays to Ai players
public class AiPlayDirector : MonoBehaviour 
{
    private Subject<Unit> _onAfterAssignments = new Subject<Unit>();

    public Team Team { get; private set; }
    public Team Opponent { get { return Team.Opponent; } }

    public void Awake()
    {
        Team = GetComponent<Team>();
        // AddTo ties the subscription to this component's lifetime, and a disabled director makes
        // no assignment.
        Match.Inst.OnPlayStageChange
            .Subscribe((PlayStageEnum playStage) => {
                  if (enabled && playStage == PlayStageEnum.LinedUp)
                  {
                      if (MatchLaunchParams.Inst.Stage.DefenseFormation == FormationEnum.ThreeFour_Seven)
                      {
                          InitPlayers(SelectedPlay.Cover2_Seven);
                      }
                      else
                      {
                          InitPlayers(SelectedPlay.AllBlitz);
                      }
                  }
              })
            .AddTo(this);
    }


    private float randDepthCoverage()
    {
        // Picks a depth of 2 or -2 with equal odds, which puts a man defender behind or in front
        // of the receiver relative to the ball.
        return (UnityEngine.Random.value > 0.5f) ? 2.0f : -2.0f;
    }

    /// <summary>
    /// True when any other defender on the team has the same ManTarget as pursuer.
    /// </summary>
    public bool HasBackupManCoverage(AiPlayer pursuer)
    {
        foreach (Player defender in Team.Players)
        {
            if (pursuer.Player != defender && pursuer.ManTarget == defender.Ai.ManTarget)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Considers defenders other than the three down linemen and omit, keeping only those downfield
    /// of toCover. Returns the lowest-scoring one that is free or whose mark is also covered by
    /// someone else, or null if none qualifies. Formations other than ThreeFour_Seven throw.
    /// </summary>
    public AiPlayer ClosestReassignableDefender(Player toCover, Player omit)
    { 
        float? closestDist = null;
        AiPlayer closestAiPlayer = null;
        FormationEnum f = Team.Formation;
        switch (f)
        {
            case FormationEnum.ThreeFour_Seven:
            for (int i = 0; i < FormationManager.NumPlayers(f); i++)
            {
                Formation34_7 playerPosition = (Formation34_7)i;
                Player otherPlayer = Team.Player(playerPosition);

                if (playerPosition != Formation34_7.DtStrongSide && playerPosition != Formation34_7.DtWeakSide &&
                    playerPosition != Formation34_7.Nt && otherPlayer != null && otherPlayer != omit)
                {
                    

                    // Only consider reassigning players who are downfield from toCover
                    Vector2 d = otherPlayer.transform.position.ToVector2()  - toCover.transform.position.ToVector2();
                    if (d.y * Team.Direction < -.5f)
                    {
                        // The score is squared distance times the squared ratio of lateral offset
                        // to depth offset. For d (3,-4) it is 25 × 0.5625 ≈ 14.1, while d (8,-1)
                        // scores 65 × 64 = 4160. A player straight under the receiver therefore
                        // wins even when farther away.
                        float dist = d.sqrMagnitude; 
                        // Multiply dist by mag tangent because we want to an absurdly far displaced player to a position in bewteen the receiver and themself 
                        // that is maybe just 5 feet and think it's closer than someone between us
                        // So, prefer people who are closest to position directly under the receiver
                        float magTangent = Mathf.Abs(d.x / d.y);
                        if (!closestDist.HasValue || dist * magTangent * magTangent < closestDist.Value)
                        {
                             if (otherPlayer.Ai.ManTarget == null || HasBackupManCoverage(otherPlayer.Ai))
                             {
                                    closestDist = dist * magTangent * magTangent;
                                    closestAiPlayer = otherPlayer.Ai;
                             }
                        }
                    }
                    
                }
            }
            break;
            default:
            throw new UnityException("unsupported formation " + f);
        }
        return closestAiPlayer;
    }

    // Used when a player llets an opponent sneak past
    // Reassigns a player downfield to cover the sneakaer
    public void WarnBlownCoverage(AiPlayer errantPlayer)
    {
        
        if (!HasBackupManCoverage(errantPlayer))
        {
            // The errant defender is left out of the search, and the replacement takes man
            // coverage at depth 2 with certainty.
            AiPlayer closest = ClosestReassignableDefender(errantPlayer.ManTarget, errantPlayer.Player);
            if (closest != null)
            {
                closest.SetTask(PlayerAiTask.ManCoverReceiver, errantPlayer.ManTarget, 2.0f, null, 1.0f);
            }
        }
    }

    public void Update()
    {
        // Each frame of a live play offers every defender a task, with a chance divided by its
        // distance. At 60 fps, a defender 20 units from a thrown ball's lead point gets about
        // 0.0167 × 10 / 20 ≈ 0.008, which is then scaled by its alertedness.
        if (Match.Inst.PlayStage == PlayStageEnum.InPlay)
        {
            if (Football.Inst.player == null)
            {
                if (Football.Inst.IsThrown)
                {
                    foreach (Player defender in Team.Players)
                    {
                        AiPlayer ai = defender.Ai;
                        ai.SetTask(PlayerAiTask.CatchBall, null, 0, null, Time.deltaTime * 10.0f / Vector2.Distance(defender.transform.position, Football.Inst.TargetPosWithLead));
                    }
                }
            }
            else if (Football.Inst.player.Team.IsDefense)
            {
                // A defender holding the ball switches every teammate to running upfield for the
                // return.
                foreach (Player defender in Team.Players)
                {
                    AiPlayer ai = defender.Ai;
                    ai.SetTask(PlayerAiTask.InterceptionReturn, null, 0, null, Time.deltaTime * 7.0f / Vector2.Distance(defender.transform.position, Football.Inst.player.transform.position));
                }
            }
            else if (Football.Inst.IsThrown)
            {
                foreach (Player defender in Team.Players)
                {
                    AiPlayer ai = defender.Ai;
                    ai.SetTask(PlayerAiTask.ManPursue, Football.Inst.player, 0, null, 
                        Time.deltaTime * 15.0f / Vector2.Distance(defender.transform.position, Football.Inst.player.transform.position));
                }
            }
            else if (!Football.Inst.player.IsQuarterback)
            {
                // A non-quarterback carrier is pursued more eagerly once past the line of
                // scrimmage, at a rate of 10 instead of 3. Distances below 10 count as 10, which
                // caps the chance for nearby defenders.
                foreach (Player defender in Team.Players)
                {
                    AiPlayer ai = defender.Ai;
                    ai.SetTask(PlayerAiTask.ManPursue, Football.Inst.player, 0, null, 
                        Time.deltaTime * (Football.Inst.HasPassedLineOfScrimmage ? 10 : 3) / Mathf.Max(10.0f, Vector2.Distance(defender.transform.position, Football.Inst.player.transform.position)));
                }
            }
            else if (Football.Inst.player.IsQuarterback && Football.Inst.HasPassedLineOfScrimmage)
            {
                // A quarterback who has crossed the line is chased by every defender at once,
                // because probability 1 skips the dice.
                foreach (Player defender in Team.Players)
                {
                    AiPlayer ai = defender.Ai;
                    ai.SetTask(PlayerAiTask.ManPursue, Football.Inst.player, 0, null, 1.0f);
                }
            }
        }
    }

    /// <summary>
    /// Zone depths are measured past the line of scrimmage, and each y maps to -y × direction +
    /// LineOfScrimmage. With direction 1 and the line at 30, depths 6 and 40 become y 24 and -10.
    /// This overload idles at the zone's centre.
    /// </summary>
    private Zone Zone(float x1, float x2, float y1, float y2, float direction)
    {
        return Zone(x1, x2, y1, y2, new Vector2((x1 + x2) / 2, (y1 + y2) / 2), direction);
    }
    private Zone Zone(float x1, float x2, float y1, float y2, Vector2 idlePos, float direction)
    {
        return new Zone(new Vector2(x1, -y1 * direction + Match.Inst.LineOfScrimmage), new Vector2(x2, -y2 * direction + Match.Inst.LineOfScrimmage), 
            new Vector2(idlePos.x, -idlePos.y * direction + Match.Inst.LineOfScrimmage));
    }
    private void InitPlayers(SelectedPlay play)
    {
        if (play == SelectedPlay.Cover2_Seven)
        {
            
            if (Team.HasPlayer(Formation34_7.SWeakSide)) 
            {
                // Generate occassional pass rush blitz
                if (UnityEngine.Random.value > .7f)
                    Team.AI(Formation34_7.SWeakSide).SetTask(PlayerAiTask.PassRush);
                else
                    Team.AI(Formation34_7.SWeakSide).SetTask(PlayerAiTask.ManCoverRecieverZone, null, 0, Zone(-Field.Width / 2.0f - 5, 0, 6, Field.MaxY + 10, 
                        new Vector2(-Field.Width / 4.0f, 6.0f), Team.Direction), 1);
            }

            if (Team.HasPlayer(Formation34_7.DtStrongSide))
            {
                Team.AI(Formation34_7.DtStrongSide).SetTask(PlayerAiTask.RushInLaneContainLeft);
            }
            if (Team.HasPlayer(Formation34_7.DtWeakSide))
                Team.AI(Formation34_7.DtWeakSide).SetTask(PlayerAiTask.RushInLaneContainRight);
            if (Team.HasPlayer(Formation34_7.Nt))
                Team.AI(Formation34_7.Nt).SetTask(PlayerAiTask.PassRush);

            // The corners and strong-side linebacker are matched greedily in offense roster order:
            // each uncovered non-quarterback catcher takes the nearest still-free defender, and
            // any leftovers rush the passer.
            List<AiPlayer> remainingDefenders = new List<AiPlayer>();
            if (Team.HasPlayer(Formation34_7.CbWeakSide))
                remainingDefenders.Add(Team.Player(Formation34_7.CbWeakSide).Ai);
            if (Team.HasPlayer(Formation34_7.CbStrongSide))
                remainingDefenders.Add(Team.Player(Formation34_7.CbStrongSide).Ai);
            if (Team.HasPlayer(Formation34_7.LbStrongSide))
                remainingDefenders.Add(Team.Player(Formation34_7.LbStrongSide).Ai);

            foreach (Player attacker in Team.Offense.Players)
            {
                if (attacker.CanCatch && !attacker.IsQuarterback && remainingDefenders.Count > 0 && !Team.Offense.IsManCovered(attacker))
                {
                    AiPlayer closestDefender = remainingDefenders[0];
                    // Find closest defender
                    for (int i = 1; i < remainingDefenders.Count; ++i)
                    {
                        if ((remainingDefenders[i].Player.Position - attacker.Position).sqrMagnitude
                            < (closestDefender.Player.Position - attacker.Position).sqrMagnitude)
                        {
                            closestDefender = remainingDefenders[i];
                        }
                    }
                    remainingDefenders.Remove(closestDefender);
                    closestDefender.SetTask(PlayerAiTask.ManCoverReceiver, attacker, randDepthCoverage());
                }
            }
            foreach (AiPlayer remainingDefender in remainingDefenders)
            {
                remainingDefender.SetTask(PlayerAiTask.PassRush);
            }

        }
        else if (play == SelectedPlay.AllBlitz)
        {
            foreach (Player p in Team.Players)
            {
                p.Ai.SetTask(PlayerAiTask.PassRush);
            }

        }
        // Fires after every assignment pass, whichever play was chosen.
        _onAfterAssignments.OnNext(Unit.Default);
    }


    public IObservable<Unit> OnAfterAssignments { get { return _onAfterAssignments; } }

}
