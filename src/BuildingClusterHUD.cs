/*
 * Positions a HUD over a group of city building slots by averaging the projected positions of the
 * slots that currently hold a building. BuildingNameClusterHUD adds a name label that is visible
 * only while dragging. Init must receive an Arg before SyncPosition runs, and Cleanup drops it.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingClusterHUD : HUD
{	
	public class Arg {
		public List<CityBuildingSlot> cbsList;
		public Vector2 screenOffset;
		public PositionProvider provider;
	}
	
	protected Arg arg;
    
    public override void Init(object obj)
    {
		arg = obj as Arg;
		Utils.AssertNotNull(arg);
    }

    public override void Cleanup()
    {
		arg = null;
    }
	
	public override void SetData(object data)
	{
	}
	
	public override void SyncPosition()
	{
		Utils.AssertNotNull(arg);
		
		// Callers pass at least one slot. The Arg's screenOffset is not applied here, because each
		// building is projected with a zero offset.
		Utils.Assert(arg.cbsList.Count > 0, string.Empty);
		
		Vector3 pos = new Vector3();
		int count = 0;
		foreach (CityBuildingSlot cbs in arg.cbsList) {
			CityBuilding building = cbs.building;
			if (null == building) {
				continue;
			}
			
			// Sums the provider outputs. For two buildings projected to (0,0,0) and (2,4,0), the
			// later division by 2 gives (1,2,0).
			pos += arg.provider(building.transform.position, Vector2.zero);
			count++;
		}
		
		// Divides by the number of slots that hold a building; with none, the position is kept.
		if (0 == count) {
			return;
		}
		pos /= count;
		
		gameObject.transform.position = pos;
		gameObject.transform.SetLocalZ(0);
	}
}


public class BuildingNameClusterHUD : BuildingClusterHUD
{
	public UILabel lblBldName;
	public UISprite sprBg;
	
	public override void SetData(object data)
	{
		string bldName = data as string;
		lblBldName.text = bldName;
		
		lblBldName.gameObject.GetComponent<GUIAnchor>().SetDirty();
	}
	
    public override void SetDragging(bool isDragging) {
        Visible = isDragging;
    }    
}
