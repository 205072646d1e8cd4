/*
 * Defines routes as lists of offsets plus a stop flag, and a lazily created shared table of preset
 * routes keyed by RouteEnum. PlayerRoute.SetRoute reads these offsets relative to the player and
 * mirrors them by team direction.
 */
using UnityEngine;
using System.Collections.Generic;

public class RouteType {

	/// <summary>
	/// Initialized here so that collection initializers such as positions = { … } add to this list.
	/// </summary>
	public List<Vector2> positions = new List<Vector2>();
	public bool stop;

	public RouteType(Vector2 direction) {
		// Replaces the list with a single point.
		positions = new List<Vector2> { direction };
	}

	public RouteType() {

	}
}

public class RouteManager {
	static RouteManager _inst;
	public static RouteManager Inst
	{
		get
		{
			if(_inst == null){
				_inst = new RouteManager();
			}
			return _inst;
		}
	}

	public RouteType this [RouteEnum r]
	{
		get
		{
			// A RouteEnum without an entry throws, as Dictionary indexers do for missing keys.
			return _routes[r];
		}
	}
	
	Dictionary<RouteEnum, RouteType> _routes = new Dictionary<RouteEnum, RouteType>();
	public RouteManager() {
		_routes[RouteEnum.None] = new RouteType { positions = { new Vector2(0f,0f) }, stop = true };
		_routes[RouteEnum.Forward] = new RouteType { positions = { new Vector2(0f, 1f) }, stop = false };
		// Entries that do not set stop leave it false.
		_routes[RouteEnum.PostLeft] = new RouteType {
			positions = { new Vector2(0f,6f), new Vector2(-0.1f,6.1f), new Vector2(-1f,6.1f)}
		};
		_routes[RouteEnum.PostRight] = new RouteType {
			positions = { new Vector2(0f,6f), new Vector2(0.1f,6.1f), new Vector2(1f,6.1f)}
		};
		// The three sweep variants share one shape, shifted in x.
		_routes[RouteEnum.SweepRightWide] = new RouteType {
			positions = { new Vector2(4f,0), new Vector2(6f, 0.5f), new Vector2(9f, 1.5f), new Vector2(11f, 3f), new Vector2(12,5) }
		};
		_routes[RouteEnum.SweepRightShort] = new RouteType {
			positions = { new Vector2(1f,0), new Vector2(3f, 0.5f), new Vector2(6f, 1.5f), new Vector2(8f, 3f), new Vector2(9,5) }
		};
		_routes[RouteEnum.SweepRight] = new RouteType {
			positions = { new Vector2(2f,0), new Vector2(4f, 0.5f), new Vector2(7f, 1.5f), new Vector2(9f, 3f), new Vector2(10,5) }
		};

		//outs
		_routes[RouteEnum.QbSackLeft] = new RouteType {
			positions = { new Vector2(3f,5f), new Vector2(4f, 6f), new Vector2(5, 6.5f) }
		};
		// A mirror of QbSackLeft in x.
		_routes[RouteEnum.QbSackRight] = new RouteType {
			positions = { new Vector2(-3f,5f), new Vector2(-4f, 6f), new Vector2(-5, 6.5f) }
		};

		_routes[RouteEnum.UpLeftHold] = new RouteType {
			positions = { new Vector2(1f,1f), new Vector2(1.5f, 2f), new Vector2(1.5f, 2.5f), new Vector2(1, 3) },
			stop = true
		};
		// A mirror of UpLeftHold in x.
		_routes[RouteEnum.UpRightHold] = new RouteType {
			positions = { new Vector2(-1f,1f), new Vector2(-1.5f, 2f), new Vector2(-1.5f, 2.5f), new Vector2(-1, 3) },
			stop = true
		};

		_routes[RouteEnum.QbSitBack] = new RouteType {
			positions = { new Vector2(0, -2) },
			stop = true
		};
	}
}
