/// <summary>
/// Map size of 1024 by 1024 tiles, and the capital area count.
/// </summary>
public class MapConst
{
	
 	public const int MAP_WIDTH = 1024;
 	public const int MAP_HEIGHT = 1024;
	public const int kMapCapitalAreaCount = 13;
}
