/*
 * Collects the player's troops and shows them in MilitaryOverviewDialog. Troop counts come from
 * the available troop counts, the march teams and the training jobs. GetTroopDetail builds one
 * TroopVO per type and level and adds up the running totals mOwnCount and mInTeamCount. OnOpen
 * then passes the list and the formatted totals to the view. The train button closes the dialog
 * and opens the infantry camp training view.
 */
using UnityEngine;
using System.Collections.Generic;

public class MilitaryOverviewMediator : Mediator<MilitaryOverviewDialog>
{
    /// <summary>
    /// Running totals that GetTroopDetail adds to. OnOpen formats them after that method returns.
    /// </summary>
    private ulong mInTeamCount = 0;
    private ulong mOwnCount = 0;

    public override void OnRegister()
    {
        base.OnRegister();
        AddListeners();
    }

    /// <summary>
    /// GetTroopDetail is called as an argument of SetData, so it finishes, and the totals are
    /// updated, before the two strings are built. For example, 120 owned and a capacity of 500 give
    /// "120 / 500".
    /// </summary>
    public override void OnOpen(object param)
    {
        View.Init();

        View.SetData(GetTroopDetail(),
       string.Concat(mOwnCount, " / ", App.ProxyMgr.TroopProxy.TroopCapacity), mInTeamCount.ToString());
    }

    private void AddListeners()
    {
        UIEventListener.Get(View.btnTrain.gameObject).onClick += Go2Train;

    }

    /// <summary>
    /// Closes this dialog first, then asks the main chrome to open the troop training view for the
    /// infantry camp. The building name is the enum name in lower case.
    /// </summary>
    private void Go2Train(GameObject go)
    {
        View.CloseSelf(GUIMgr.GUIDialogWaitOption.IfFailIgnore);

        BuildingInfoDisplayVO vo = new BuildingInfoDisplayVO
        {
            name = BuildingType.InfantryCamp.ToString().ToLower()
        };

        App.GUIMgr.MainChrome.OpenEventMenu(new object[] { GUIViewId.TroopTrainingView, vo, false });
        
    }

    /// <summary>
    /// Builds one entry per troop type and level from the available troops. It then adds units in
    /// march teams to both counts, and units in training to the owned count. Rows whose owned count
    /// is zero are dropped, and the rest are sorted highest level first.
    /// </summary>
    public List<TroopVO> GetTroopDetail()
    {
        List<TroopVO> list = new List<TroopVO>();
        // Index from the lower-case troop name and the level to the TroopVO for that pair. Team
        // and training lookups use it to reach the same objects that are in list.
        Dictionary<string, Dictionary<int, TroopVO>> troopDic = new Dictionary<string, Dictionary<int, TroopVO>>();
             
        //list own
        foreach (var typeKv in App.ProxyMgr.TroopProxy.AvailableTroops)
        {
            foreach (var levelKv in typeKv.Value)
            {
                TroopVO vo = new TroopVO();
                vo.troopType = typeKv.Key;
                vo.troopName = typeKv.Key.ToString().ToLower();
                vo.troopLevel = levelKv.Key;
                vo.ownCount = levelKv.Value;

                list.Add(vo);

                mOwnCount += vo.ownCount;

                //check dic exist
                if (!troopDic.ContainsKey(vo.troopName))
                {
                    troopDic.Add(vo.troopName, new Dictionary<int, TroopVO>());
                }
                // Dictionary.Add throws if the same name and level pair arrives twice.
                troopDic[vo.troopName].Add(vo.troopLevel, vo);
            }
        }



        //list in team
        List<proto_structs.MarchTeam> teamList = App.ProxyMgr.MarchTeamProxy.GetAllMarchTeam(null);

        // Every team unit must match a name and level pair taken from AvailableTroops. If it does
        // not, the dictionary indexer throws KeyNotFoundException.
        foreach (var team in teamList)
        {
            foreach (var general in team.generalList)
            {
                // A unit in a team counts as owned too. For example, 30 units of a pair in a team
                // add 30 to both inTeamCount and ownCount.
                troopDic[general.unitType][general.unitLevel].inTeamCount += general.unitQty;
                troopDic[general.unitType][general.unitLevel].ownCount += general.unitQty;


                mInTeamCount += (ulong)general.unitQty;
                mOwnCount += (ulong)general.unitQty;
                
            }
        }

        //list training

        foreach (JobVO job in App.ProxyMgr.JobProxy.TrainingJobs)
        {
            JobVO.TrainingJobArgs args = job.TrainingArgs;
           

            // Troops still in training count only toward the owned total, not the in-team total.
            troopDic[args.type][args.level].ownCount += (ulong)args.quantity;
            mOwnCount += (ulong)args.quantity;
            
        }

        //remove count 0
        list.RemoveAll(tvo => tvo.ownCount == 0);

        //sort
        list.Sort(TroopVO.CompareTroopByLevel);

        return list;
    }
}
