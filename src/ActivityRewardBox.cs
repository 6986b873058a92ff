/*
 * Drives one reward chest's look from its size and open state. Setting either BoxType or State
 * calls UpdateUI. UpdateUI picks the sprite from a table indexed by state and size, and shows the
 * opening effect for the chest's size only while the chest is open.
 */
using System;
using UnityEngine;



#region ActivityRewardBox - 宝箱
public class ActivityRewardBox : MonoBehaviour
{
	/// <summary>
	/// Count is not a real size: the lookup table has only three columns, so using it as an index
	/// would be out of range.
	/// </summary>
	public enum ChestType : int
	{
		ChestType_Small = 0,
		ChestType_Medium,
		ChestType_Large,
		Count
	};
	public enum OpenState : int
	{
		OpenState_Close = 0,
		OpenState_Open,
		OpenState_Empty,
		Count
	};
	
	public UISprite BoxIcon;
	public GameObject OpenEff_S;
	public GameObject OpenEff_M;
	public GameObject OpenEff_L;

	private const string Icon_SmallBoxClose  = "icon_chest_S";
	private const string Icon_SmallBoxEmpty  = "icon_chest_S_empty";
	private const string Icon_MediumBoxClose = "icon_chest_M";
	private const string Icon_MediumBoxEmpty = "icon_chest_M_empty";
	private const string Icon_LargeBoxClose  = "icon_chest_L";
	private const string Icon_LargeBoxEmpty  = "icon_chest_L_empty";
	
	/// <summary>
	/// Indexed as [open state, chest type]. Both enums count from zero, so their int values serve
	/// directly as indices.
	/// </summary>
	private string[,] IconNameLookup;	
	
	// Box Type
	private ActivityRewardBox.ChestType mChestType;
	public ActivityRewardBox.ChestType BoxType
	{
		get
		{ 
			return mChestType;
		}
		set
		{ 
			mChestType = value;
			UpdateUI ();	
		}
	}
		
	// Icon State
	private ActivityRewardBox.OpenState mOpenState;	
	public ActivityRewardBox.OpenState State
	{
		get
		{ 
			return mOpenState;
		}
		set
		{ 
			mOpenState = value;
			UpdateUI ();   
		}
	}
	
	// on Click Delegate;
	private Action mOnClick;
	public Action ClickFunc
	{
		get
		{
			return mOnClick;
		}
		set
		{
			mOnClick = value;
		}
	}
	
	public ActivityRewardBox()
	{
		// Icon Name Lookup Table
		IconNameLookup = new string[3, 3];
		// Open states map to an empty sprite name; an open chest is shown by its effect object
		// instead of an icon.
		IconNameLookup[(int)OpenState.OpenState_Close, (int)ChestType.ChestType_Large]   = Icon_LargeBoxClose;
		IconNameLookup[(int)OpenState.OpenState_Close, (int)ChestType.ChestType_Medium]  = Icon_MediumBoxClose;
		IconNameLookup[(int)OpenState.OpenState_Close, (int)ChestType.ChestType_Small]   = Icon_SmallBoxClose;
		IconNameLookup[(int)OpenState.OpenState_Empty, (int)ChestType.ChestType_Large]   = Icon_LargeBoxEmpty;
		IconNameLookup[(int)OpenState.OpenState_Empty, (int)ChestType.ChestType_Medium]  = Icon_MediumBoxEmpty;
		IconNameLookup[(int)OpenState.OpenState_Empty, (int)ChestType.ChestType_Small]   = Icon_SmallBoxEmpty;
		IconNameLookup[(int)OpenState.OpenState_Open, (int)ChestType.ChestType_Large]   = string.Empty;
		IconNameLookup[(int)OpenState.OpenState_Open, (int)ChestType.ChestType_Medium]  = string.Empty;
		IconNameLookup[(int)OpenState.OpenState_Open, (int)ChestType.ChestType_Small]   = string.Empty;
	}
	
	// 刷新界面
	void UpdateUI()
	{
		// For example, State Open with a Medium chest activates only OpenEff_M and sets an empty
		// sprite name. Close with a Large chest hides all effects and uses icon_chest_L.
		if ( mOpenState == ActivityRewardBox.OpenState.OpenState_Open )
		{
			ShowEff (mChestType);
		}
		else
		{
			HideAllEff ();	
		}
		BoxIcon.spriteName = IconNameLookup[(int)mOpenState, (int)mChestType];
	}
        
	void HideAllEff()
	{
		OpenEff_L.SetActive (false);
		OpenEff_M.SetActive (false);
		OpenEff_S.SetActive (false);
	}
	
	void ShowEff( ActivityRewardBox.ChestType chest_type)
	{
		// Hide All Eff;
		HideAllEff ();
		
		if ( chest_type == ActivityRewardBox.ChestType.ChestType_Large )
		{
			OpenEff_L.SetActive (true);
		}
		else if( chest_type == ActivityRewardBox.ChestType.ChestType_Medium )
		{
			OpenEff_M.SetActive (true);
		}
		else if( chest_type == ActivityRewardBox.ChestType.ChestType_Small )
		{
			OpenEff_S.SetActive (true);
		}

	}
}
#endregion //ActivityRewardBox
