/*
 * Static tables for two formations. Position turns a formation plus a slot index into that slot's
 * details by casting the index to the formation's own enum. NumPlayers, QbPositionIndex and
 * CenterPositionIndex give slot counts and key indices. Unregistered formations or positions
 * throw, except in IsOffenseFormation, which just returns false. Each detail holds the slot's
 * abbreviation, player category, starting offset, route and whether it starts with the ball.
 */
using System;
using UnityEngine;

////////////////////////////////
// Formation Positions
////////////////////////////////
public class FormationPositionDetails
{
    public string abbreviation;
    public bool hasBall;
	
    public PlayerCategory type;
    /// <summary>
    /// Offset from the ball spot; in the offense table, negative y places QB (-4.5) and RB (-7)
    /// behind the center at (0, 0).
    /// </summary>
    public Vector2 pos;
    public RouteType route;

    public FormationPositionDetails(string abbreviation, PlayerCategory type, Vector2 pos, RouteType route, bool hasBall = false)
    {
        this.abbreviation = abbreviation;
        this.type = type;
        this.pos = pos;
        this.route = route;
        this.hasBall = hasBall;
    }
}

public static class FormationManager
{

    public static RouteType route(RouteEnum r)
    {
        // Route objects come from RouteManager's singleton, so it must exist before any position
        // lookup.
        return RouteManager.Inst[r];
    }
	
    public static int NumPlayers(this FormationEnum formation)
    {
        switch (formation)
        {
            case FormationEnum.SingleBack_Seven:
                // Returns the numeric value of the formation's Bench member as the player count.
                return (int)FormationSingleBack_7.Bench;
            case FormationEnum.ThreeFour_Seven:
                return (int)Formation34_7.Bench;
        }

        throw new UnityException("formation not registered "+formation);
    }
    /// <summary>
    /// Only SingleBack_Seven counts as offense; any other value, registered or not, returns false
    /// without throwing.
    /// </summary>
    public static bool IsOffenseFormation(this FormationEnum formation)
    {
        switch (formation)
        {
            case FormationEnum.SingleBack_Seven:
                return true;
        }

        return false;
    }
    
    /// <summary>
    /// Only SingleBack_Seven has a quarterback slot; any other formation throws.
    /// </summary>
    public static int QbPositionIndex(FormationEnum formation)
    {
        switch (formation)
        {
            case FormationEnum.SingleBack_Seven:
                    return (int) FormationSingleBack_7.Qb;
        }
        throw new ApplicationException("no qb in formation "+formation);
    }
    public static int CenterPositionIndex(FormationEnum formation)
    {
        switch (formation)
        {
            case FormationEnum.SingleBack_Seven:
                    return (int) FormationSingleBack_7.C;
        }
        throw new ApplicationException("no qb in formation "+formation);
    }

    public static FormationPositionDetails Position(FormationEnum formation, int pos)
    {
        switch (formation)
        {
            case FormationEnum.SingleBack_Seven:
                // The integer is cast without a range check; a value with no matching case reaches
                // the formation-specific overload and throws there.
                return Position((FormationSingleBack_7)pos);
            case FormationEnum.ThreeFour_Seven:
                return Position((Formation34_7)pos);
        }
        throw new UnityException("unknown formation: " + formation);
    }
    
    /// <summary>
    /// Every defensive slot accepts PlayerCategory.Any; the three linemen at y 0 run Forward, and
    /// the rest have no route.
    /// </summary>
    public static FormationPositionDetails Position(Formation34_7 position34)
    {
        switch (position34)
        {
            case Formation34_7.LbStrongSide:
                return new FormationPositionDetails("LB", PlayerCategory.Any, new Vector2(-12, -4f), route(RouteEnum.None));
            case Formation34_7.DtWeakSide:
                return new FormationPositionDetails("DT", PlayerCategory.Any, new Vector2(7f, 0f), route(RouteEnum.Forward));
            case Formation34_7.DtStrongSide:
                return new FormationPositionDetails("DT", PlayerCategory.Any, new Vector2(-7f, 0f), route(RouteEnum.Forward));
            case Formation34_7.CbWeakSide:
                return new FormationPositionDetails("CB", PlayerCategory.Any, new Vector2(20f, -.5f), route(RouteEnum.None));
            case Formation34_7.CbStrongSide:
                return new FormationPositionDetails("CB", PlayerCategory.Any, new Vector2(-20f, -.5f), route(RouteEnum.None));
            case Formation34_7.SWeakSide:
                return new FormationPositionDetails("S", PlayerCategory.Any, new Vector2(9f, -7.5f), route(RouteEnum.None));
            case Formation34_7.Nt:
                return new FormationPositionDetails("NT", PlayerCategory.Any, new Vector2(0f, 0f), route(RouteEnum.Forward));
        }
        throw new UnityException("unknown position "+position34);
    }
    
    
    public static FormationPositionDetails Position(FormationSingleBack_7 singlebackPosition)
    {
        switch (singlebackPosition)
        {
            case FormationSingleBack_7.Lt:
                return new FormationPositionDetails("LT", PlayerCategory.OffensiveLine, new Vector2(-6.5f, -.5f), route(RouteEnum.Forward));
            case FormationSingleBack_7.C:
                // The center is the only slot flagged to start with the ball.
                return new FormationPositionDetails("C", PlayerCategory.OffensiveLine, new Vector2(0, 0), route(RouteEnum.Forward), true);
            case FormationSingleBack_7.Rt:
                return new FormationPositionDetails("RT", PlayerCategory.OffensiveLine, new Vector2(6.5f, -.5f), route(RouteEnum.Forward));
            case FormationSingleBack_7.WrLeft:
                return new FormationPositionDetails("WR", PlayerCategory.WideReceiver, new Vector2(-22, -1.5f), route(RouteEnum.PostLeft));
            case FormationSingleBack_7.Te:
                return new FormationPositionDetails("TE", PlayerCategory.TightEnd, new Vector2(9.5f, -1.5f), route(RouteEnum.Forward));
            case FormationSingleBack_7.Qb:
                return new FormationPositionDetails("QB", PlayerCategory.Quarterback, new Vector2(0,-4.5f), route(RouteEnum.None));
            case FormationSingleBack_7.Rb:
                return new FormationPositionDetails("RB", PlayerCategory.RunningBack, new Vector2(0,-7), route(RouteEnum.SweepRightWide));
        }
        throw new UnityException("unknown position "+singlebackPosition);
    }
}
