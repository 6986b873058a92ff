/*
 * Name label for a single building, positioned by BuildingSingleHUD, and made visible only while
 * the scene is being dragged.
 */
using UnityEngine;

public class BuildingNameHUD : BuildingSingleHUD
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
