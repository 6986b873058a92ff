/*
 * Holds public lookups from camp type to coordinates, and from string keys to rectangles.
 */
using System.Collections.Generic;
using proto_structs;
using UnityEngine;


public class MapIndex
{
	public Dictionary<CampType, Coord> camp2WayPoint;
	public Dictionary<CampType, Coord> camp2LeftStronghold;
	public Dictionary<string, Rect> camp2Regions;

	public class Bound
	{
	}
}
