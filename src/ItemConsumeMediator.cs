/*
 * Mediates the item-consume dialog for three actions, chosen by the open parameter. A Coord
 * relocates the city, a MarchVO recalls a march, and an int rebuilds the outer city at that index.
 * OnOpen stores the target, points the view's hdlUse at the matching action, and fills the view
 * from the item's shop and item records and the player's count of that item. Each action receives
 * whether the player chose buy-and-use and forwards that flag to an ItemUseFunc call. Relocate and
 * recall go through a gold-spend click trigger, while the rebuild asks for a second confirmation
 * first.
 */
using System;
using UnityEngine;
using proto_structs;

public class ItemConsumeMediator : Mediator<ItemConsumeDialog> {
	
	Coord mCoord;
	
	MarchVO mMarchvo;
	
	int mOutCityIndex;
	
	public override void OnOpen (object param)
	{
		base.OnOpen (param);
		
		// The type checks run in order. A parameter of none of these types leaves hdlUse and the
		// view untouched.
		if (param is Coord) {
            mCoord = (Coord)param;
			mMarchvo = null;
			View.hdlUse = relocate;
			int itemCount = App.ProxyMgr.PlayerItemProxy.GetItemCount("advancedmovecity");
			GDSKit.shop _shop = GDSKit.shop.GetInstance("advancedmovecity");
			GDSKit.item _item = GDSKit.item.GetInstance("advancedmovecity");
			View.Init(itemCount, _shop, _item, DI18n.T("dialog.confirm_to_move_city"), DI18n.T("button.use"), DI18n.T("button.buy_and_use"));
        }
		else if (param is MarchVO) {
			mMarchvo = (MarchVO)param;
			View.hdlUse = RecallMarch;
			GDSKit.shop _shop = GDSKit.shop.GetInstance("marchcallback");
			GDSKit.item _item = GDSKit.item.GetInstance("marchcallback");
			int itemCount = App.ProxyMgr.PlayerItemProxy.GetItemCount("marchcallback");
			View.Init(itemCount, _shop, _item, DI18n.T("dialog.march_recall.item_use"), DI18n.T("button.recall"), DI18n.T("button.buy_and_recall"));
		}
		else if (param is int) {
			mOutCityIndex = (int)param;
			View.hdlUse = RebuildOutCity;
			GDSKit.shop _shop = GDSKit.shop.GetInstance("rebuild_secondary_city");
			GDSKit.item _item = GDSKit.item.GetInstance("rebuild_secondary_city");
			int itemCount = App.ProxyMgr.PlayerItemProxy.GetItemCount("rebuild_secondary_city");
			View.Init(itemCount, _shop, _item, DI18n.T("popup.rebuild_secondary_city.step_1"), DI18n.T("button.use"), DI18n.T("button.buy_and_use"));
		}

	}
	
	void RebuildOutCity(bool isBuyAndUse)
	{
		// The dialog closes before the gold check, so a player without enough gold is sent
		// straight to the shop.
		App.GUIMgr.CloseDialog(GUIDialogId.ItemConsumeDialog);

		if (isBuyAndUse) {
			var shop = GDSKit.shop.GetInstance("rebuild_secondary_city");
			// The lower of the two prices is charged, so off 300 against default 500 costs 300.
			// The player's gold is cast to int for the comparison.
			int cost = shop.off_price < shop.default_price ? shop.off_price : shop.default_price;
			if ((int)App.ProxyMgr.PlayerProxy.player.gold < cost) {
				App.GUIMgr.OpenDialog(GUIDialogId.ItemOperation, new ItemOperationRequest() { opType = ItemOperationType.VisitShop }, null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
				return;
			}
		}

		App.GUIMgr.OpenDialog(GUIDialogId.DoubleConfirm, new Tupple<string, System.Action>(DI18n.T("popup.rebuild_secondary_city.step_2"), () => {
			var targetCityType = SatelliteCityType.CITY_TYPE_NONE;
			var curCityType = App.ProxyMgr.OuterCityProxy.GetCityType(mOutCityIndex);
			// Rebuilding flips the city type: economy becomes military, and any other type,
			// including none, becomes economy.
			if (curCityType == SatelliteCityType.CITY_TYPE_ECONOMY) {
				targetCityType = SatelliteCityType.CITY_TYPE_MILITARY;
			} else {
				targetCityType = SatelliteCityType.CITY_TYPE_ECONOMY;
			}
			
			// Inside the outer-city scene the rebuild runs under a cloud cover, and the request is
			// sent once the cover is in place. The second callback given to DoRebuildOuterCity
			// posts CityViewUncoverCloud. The mask waits for that event before uncovering, and
			// only while the scene is still the outer city.
			if (App.SceneMgr.IsInOuterCityScene) {
				var mask = new CloudMaskArg();
				mask.onFinishCover = () => {
					ItemUseFunc.DoRebuildOuterCity(mOutCityIndex, targetCityType, isBuyAndUse, () => {
					}, () => {
						App.EventMgr.Post(EventId.CityViewUncoverCloud, null);
					});
				};
				mask.onStartUncover = () => {
					App.EventMgr.Post(EventId.UpdateOutCityBuildingHUD, null);
				};
				mask.uncoverEventIds.Add(EventId.CityViewUncoverCloud);
				mask.uncoverPredicate = (obj) => {
					return App.SceneMgr.IsInOuterCityScene;
				};
				App.EventMgr.Post(EventId.StartGlobalCloudMask, mask);
			} else {
				ItemUseFunc.DoRebuildOuterCity(mOutCityIndex, targetCityType, isBuyAndUse, null, null);
			}
		}
		), null, null, GUIMgr.GUIDialogWaitOption.WaitForAnimLockOnly);
	}
	
	void relocate(bool isBuyAndUse)
	{
		string errorMessage = string.Empty;
		// When CanDoRelocate refuses, it fills errorMessage with a localisation key, which is then
		// shown to the player.
		if(!GameUtils.CanDoRelocate(mCoord, out errorMessage))
		{
			App.GUIMgr.OpenConfirmation(DI18n.T(errorMessage), null);
		}
		else
		{
			SocketMgr.SuccessCallback successHandler = () => {
				if(null != MapView.Current)
				{
					App.TaskMgr.Exec(MapView.Current.RelocateEffectCor(mCoord));
				}
			};
			SocketMgr.FailCallbak failHandler = () => {
				
			};
			
			System.Action action = () =>
			{
				ItemUseFunc.DoRelocateCity(Convert.ToUInt32(mCoord.x), Convert.ToUInt32(mCoord.y), isBuyAndUse, successHandler, failHandler);
			};
			App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.SpendGold, action);
		}

		// This runs on both branches: the dialog closes with no animation and without its close
		// callback.
		GUIMgr.GUIDialogCloseRequest closeRequest = new GUIMgr.GUIDialogCloseRequest();
		closeRequest.dialogId = GUIDialogId.ItemConsumeDialog;
		closeRequest.ignoreCloseCallback = true;
		closeRequest.playAnim = false;
		App.GUIMgr.CloseDialog(closeRequest);
	}
	
	void RecallMarch(bool isBuyAndUse)
	{
		// Every early return here leaves the dialog open; it closes only after the recall has been
		// handed to the click trigger.
		if (mMarchvo == null) {
			return;
		}
		if (mMarchvo.CanRecallWithBreak()) {
			var marchteam = App.ProxyMgr.MarchTeamProxy.GetMarchTeamById(mMarchvo.MarchInfo.marchTeamId);
			if (marchteam == null) {
				return;
			}
			
			SocketMgr.SuccessCallback successHandler = () =>
			{
			};
			SocketMgr.FailCallbak failHandler = () =>
			{
			};
			
			System.Action action = () =>
			{
				ItemUseFunc.DoCallBackMarchTeam(marchteam.marchTeamId, isBuyAndUse, successHandler, failHandler);
			};
			App.GUIMgr.TriggerSingleClick(GUIMgr.SingleClickTriggerType.SpendGold, action);
			
			App.GUIMgr.CloseDialog(GUIDialogId.ItemConsumeDialog);
		}
	}
}
