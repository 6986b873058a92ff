/*
 * Tints a renderer's material by the camp that owns a map tile. Attachment tiles defer to their
 * master tile by calling this method again on it. Stronghold tiles take a side from their left
 * camp. Every other tile uses its own camp type.
 */
using UnityEngine;

public class MapTileHighlightEffect : MonoBehaviour {

	public Color northColor;
	public Color westColor;
	public Color eastColor;
	public Color southColor;
	public Color neutralColor;
	
	public Renderer effectRender;
	
	public void SetColorByTile(MapTileVO tileVO)
	{
		// Without a renderer assigned, nothing happens.
		if (effectRender)
		{
			proto_structs.CampType camp = proto_structs.CampType.CAMP_TYPE_NEUTRAL;
			
			if (tileVO.type == MapTileType.Attachment)
			{
				MapTileVO masterTile = App.ProxyMgr.MapProxy.GetTile(tileVO.GetMasterCoord(), null);
				SetColorByTile(masterTile);
				return;
			}
			else if (tileVO.type == MapTileType.Stronghold)
			{
				// North folds into west and south into east; any other left camp keeps the neutral
				// default.
				proto_structs.CampType leftCamp = tileVO.GetStrongholdLeftCamp();
				switch(leftCamp)
				{
				case proto_structs.CampType.CAMP_TYPE_N:
					camp = proto_structs.CampType.CAMP_TYPE_W;
					break;
				case proto_structs.CampType.CAMP_TYPE_W:
					camp = proto_structs.CampType.CAMP_TYPE_W;
					break;
				case proto_structs.CampType.CAMP_TYPE_S:
					camp = proto_structs.CampType.CAMP_TYPE_E;
					break;
				case proto_structs.CampType.CAMP_TYPE_E:
					camp = proto_structs.CampType.CAMP_TYPE_E;
					break;
				}
			}
			else
			{
				camp = tileVO.campType;
			}
			
			// Indexed by (int)camp, so this order must follow the CampType numbering.
			Color[] colorSet = {northColor,westColor,eastColor,southColor,neutralColor};
			effectRender.material.color = colorSet[(int) camp];
		}
	}
}
