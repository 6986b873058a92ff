/*
 * Sets up the training dialog for the troop stats it receives as its open parameter. A reset
 * closure reads the owned count, the camp's training cap and the affordable count, then feeds them
 * to the view. The closure runs on open and again after each instant training completes, so the
 * limits stay current. Normal training plays a sound, sends the request and closes the dialog.
 * Long presses on the plus and minus buttons step the count by one per callback while the button
 * is pressed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TrainingConfirmMediator : Mediator<TrainingConfirmDialog>
{
    private GDSKit.troop_stats _troopStats;

    public override void OnOpen(object param)
    {
        // If the parameter is not a troop_stats, this is null and later member accesses throw.
        _troopStats = param as GDSKit.troop_stats;
        View.btnAdd.GetComponent<UILongPressButton>().OnLongPress = AddOneTroop;
        View.btnSubstract.GetComponent<UILongPressButton>().OnLongPress = RemoveOneTroop;

        View.trainingHdl = (ulong count) =>
        {
            if (App.SoundMgr != null)
            {
                App.SoundMgr.Play("se_city_trooptraining");
            }

            App.ProxyMgr.TroopProxy.TrainUnit(_troopStats.troop_name, _troopStats.troop_level, count);
            View.CloseSelf();
        };

        Action reset = () =>
        {
            ulong owned = App.ProxyMgr.TroopProxy.GetOwnedTroopCount(TroopProxy.TroopNameToType(_troopStats.troop_name), _troopStats.troop_level);
            int maxCount = GetMaxTroopCount();
            // The default count is what can be afforded, capped by the camp's training cap.
            ulong maxAvailableCount = (ulong)Mathf.Min(App.ProxyMgr.TroopProxy.GetAvailableTroopTrainingCount(_troopStats), maxCount);

            // The dialog closes only when both the cap and the affordable count are zero. A cap
            // above zero with nothing affordable still opens it, with training disabled.
            if (maxAvailableCount == 0 && maxCount == 0)
            {
                View.CloseSelf();
            }
            else
            {
                View.SetData(maxCount, maxAvailableCount,
                    App.ProxyMgr.PlayerProxy.player.gold,
                    owned, _troopStats);
            }
        };

        View.instanceTrainingHdl = (ulong count) =>
        {
            App.ProxyMgr.TroopProxy.InstantTrainUnit(
                _troopStats.troop_name, _troopStats.troop_level, count,
                () => reset()
            );
        };

        reset();
    }

    ulong GetAvailableTroopTrainingCount(GDSKit.troop_stats troopStats)
    {
        return App.ProxyMgr.TroopProxy.GetAvailableTroopTrainingCount(troopStats);
    }

    int GetMaxTroopCount()
    {
		// The camp is found by the building name, which is the troop name followed by "camp". The
		// asserts expect that camp to exist and to be built.
		proto_structs.Building camp = App.ProxyMgr.CityProxy.GetBuilding((obj) => obj.name == _troopStats.troop_name + "camp");
        Utils.AssertNotNull(camp);
        Utils.Assert(camp.level != 0, string.Empty);

        Dictionary<TroopProxy.TroopType, Dictionary<int, TroopProxy.TroopBuildingProp>> troopBuildingProps = App.ProxyMgr.TroopProxy.TroopBuildingProps;
        TroopProxy.TroopType key = TroopProxy.TroopNameToType(_troopStats.troop_name);
        if (!troopBuildingProps.ContainsKey(key))
        {
            return 0;
        }

        Dictionary<int, TroopProxy.TroopBuildingProp> itemDuo = troopBuildingProps[key];

        if (itemDuo == null || !itemDuo.ContainsKey((int)camp.level))
        {
            return 0;
        }

        // The cap for the camp's current level, further capped by the global maximum. It returns 0
        // when the troop type or the level has no entry.
        return Mathf.Min(itemDuo[(int)camp.level].trainCap, (int)App.ProxyMgr.TroopProxy.MaxTrainingNumber);
    }

    private void AddOneTroop(bool isPressed)
    {
        if (isPressed)
        {
            View.OnAddClick();
        }
    }

    private void RemoveOneTroop(bool isPressed)
    {
        if (isPressed)
        {
            View.OnSubstractClick();
        }
    }
}
