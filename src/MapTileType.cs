/// <summary>
/// Kind of a static map tile; the value is the low 3 bits of the tile's map word (see MapTileVO).
/// </summary>
public enum MapTileType
{
	Block = 0,		// cannot be entered
	Camp = 1,		// open land of a camp (or the neutral land)
	PVE = 2,		// a monster point, with its pveLevel
	Stronghold = 3,	// a border fortress between two camps
	Attachment = 4,	// a tile covered by the building of a neighbouring master tile
	Capital = 5,	// a city-war capital (CityWarProxy knows it as type 5)
}

/// <summary>
/// Camps as indexes of the camp tables of the path finder; 0..3 are the four camps (CampType
/// values), None is the neutral land and Max the table size.
/// </summary>
public enum MapCamp
{
	None = 4,
	Max = 5,
}

/// <summary>
/// Levels of the map land; 0 to 2 are the low, middle and high areas of a camp, and a stronghold
/// tile has its own level.
/// </summary>
public enum CityLevel
{
	STRONG_HOLE = 3,
}
