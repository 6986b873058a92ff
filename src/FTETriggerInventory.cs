/// <summary>
/// Builds the inventory tutorial as a queue of steps. After a one-second wait, a portrait for the
/// player's camp speaks a line. The player is then led to the inventory button, and the portrait
/// comes back for a second line.
/// </summary>
public class FTETriggerInventory : FTETriggerBaseTask
{
	public override void LoadFTEGDS ()
	{
		base.LoadFTEGDS ();
		
		_steps.Add (new FTEStepWait(1));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new System.Collections.Generic.List<string>{DI18n.T ("trigger_FTE.use_item.step_1")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
		// The click callback opens the item shop view and then posts the filter switch, so the
		// shop opens on the inventory filter.
		_steps.Add (new FTEStepUIClick_Trigger("InventoryButton", false, (status)=>{
			App.GUIMgr.MainChrome.OpenEventMenu(GUIViewId.ItemShopView, ItemFilterType.Inventory);
			App.EventMgr.Post(EventId.ItemShopViewSwitchFilter, ItemFilterType.Inventory);
		}));
		_steps.Add (new FTEStepNPCShow (FTEMask.Position.LeftBottom, "fte_1_" + FTEUtils.campInt));
		_steps.Add (new FTEStepNPCSpeak((FTEMask.Position) 2, new System.Collections.Generic.List<string>{DI18n.T ("trigger_FTE.use_item.step_2")}, blockAction:true, wordIndex:0));
		_steps.Add (new FTEStepNPCHide(FTEMask.Position.LeftBottom));
	}
}
