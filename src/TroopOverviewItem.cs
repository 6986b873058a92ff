/*
 * One row of the troop overview list. SetData shows the troop's texture, name and counts. It also
 * enables dismissal only when some of these troops can be dismissed, and creates the level badge
 * only once per row object. The dismiss button opens the troop dismiss dialog for the troop bound
 * to the row.
 */
using System.Collections.Generic;
using UnityEngine;

public class TroopOverviewItem : MonoBehaviour
{
    public LoadTexture texTroop;
    public UILabel troopName;
    public UILabel inTeamCount;
    public UILabel ownCount;
    public GameObject troopItemParent;
    public UIButton btnDismiss;
    public UILabel lblDismiss;

    public TroopItem troopItemTemplate;
    private TroopItem mTroopItem;

    private TroopVO mVO;

    public void SetData(TroopVO vo)
    {
        mVO = vo;
        texTroop.spriteName = vo.textureName;

        troopName.text = vo.showName;
        inTeamCount.text = vo.inTeamCount.ToString();
        ownCount.text = vo.ownCount.ToString();
        lblDismiss.text = DI18n.T("button.dismiss");

        // Dismissal is allowed only when the proxy reports a nonzero number that can be dismissed
        // for this name and level.
        btnDismiss.isEnabled = App.ProxyMgr.TroopProxy.GetMaxCanDismissTroopCount(mVO.troopName, mVO.troopLevel) != 0; 

        // The badge child is created on the first bind only. A reused row keeps the same badge and
        // just rebinds it below.
        if (mTroopItem == null)
        {
            GameObject troopLevel = Utils.AddPrefab(troopItemTemplate.gameObject, troopItemParent, Vector3.zero);
            mTroopItem = troopLevel.GetComponent<TroopItem>();
        }

        mTroopItem.SetData(vo.troopName, vo.troopLevel);

        //event
        EventDelegate.Add(btnDismiss.onClick, OnClickDismiss);
    }


    /// <summary>
    /// Opens the dismiss dialog with the troop name and the level as a string. For example, level 3
    /// is sent as [troopName, "3"].
    /// </summary>
    public void OnClickDismiss()
    {
        
        List<string> param = new List<string>();
        param.Add(mVO.troopName);
        param.Add(mVO.troopLevel.ToString());

        App.GUIMgr.OpenDialog(GUIDialogId.TroopDismiss, param, null, null, GUIMgr.GUIDialogWaitOption.Inherited);
    }
    
}
