using System.Collections.Generic;

/// <summary>
/// A route finder of the world map: the tiles from src to dst, both included.
/// </summary>
public interface IMapAStar
{
	List<Coord> CalcPath(Coord src, Coord dst);
}
