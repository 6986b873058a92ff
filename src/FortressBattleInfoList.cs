/*
 * One camp's column in the fortress dialog: a ListView of players built from an FFortressCamp.
 * Init wires the handlers once and sets the column colour. Each row is added to updateDelegate
 * when spawned and removed when returned, so DoUpdate reaches only the rows currently shown.
 * SetData swaps the camp data, resets and reloads the list, and titles the column with the camp
 * name and unit count.
 */
using System;
using UnityEngine;
using proto_structs;

public class FortressBattleInfoList : MonoBehaviour
{
  public FortressBattleDialog viewRef;

  public ListView lsvPlayers;

  public FortressBattleListItem pfbListItem;

  public UILabel lblCampName;

  private Color campColor = Color.white;

  private FFortressCamp vo;

  /// <summary>
  /// Starts as an empty lambda, so calling DoUpdate is valid while no rows are subscribed.
  /// </summary>
  private Action updateDelegate = () => { }; 

  public void Init(Color campColor)
  {
    this.campColor = campColor;
    this.lblCampName.color = campColor;
    this.lsvPlayers.getItemHandler = (int idx) =>
      {
        GameObject item = App.GameObjectPool.SpawnGo(pfbListItem.gameObject);
        item.SetActive(true);
        // Every row that is spawned subscribes here, and the return handler unsubscribes it.
        // Without that pairing, a pooled row that is reused would be updated more than once per
        // DoUpdate.
        updateDelegate += item.GetComponent<FortressBattleListItem>().DoUpdate;
        return item;
      };
    this.lsvPlayers.returnItemHandler = (GameObject go, int idx) =>
      {
        updateDelegate -= go.GetComponent<FortressBattleListItem>().DoUpdate;
        go.SetActive(false);
        App.GameObjectPool.RecycleGo(pfbListItem.name, go);
      };
    this.lsvPlayers.getItemCountHandler = () =>
      {
        return vo != null ? vo.units.Count : 0;
      };
    this.lsvPlayers.getItemHeightHandler = (int idx) =>
      {
        return pfbListItem.Height;
      };
    this.lsvPlayers.updateItemDataHandler = (GameObject go, int idx) =>
      {
        FortressBattleListItem listItem = go.GetComponent<FortressBattleListItem>();
        Utils.AssertNotNull(listItem);
        // Colours are reapplied on every bind because pooled rows keep the colours of whatever
        // unit they showed before.
        listItem.SetData(vo.units[idx], this.campColor);
        // The player's own row is found by matching both the camp type and the player name, and
        // gets the self colour.
        if (IsMySelf(vo.units[idx])) {
          listItem.lblPlayerName.color = viewRef.colorSelf;
          listItem.lblPlayerPower.color = viewRef.colorSelf;
        } else {
          listItem.lblPlayerName.color = viewRef.colorCommonText;
          listItem.lblPlayerPower.color = viewRef.colorPlayerPower;
        }
      };
  }

  public void SetData(CampType camp, FFortressCamp campData)
  {
    this.vo = campData;
    this.lsvPlayers.ResetPosition();
    this.lsvPlayers.ReloadData();
    if (campData == null) {
      this.lblCampName.text = CampName(camp);
    } else {
      // With data, the unit count is appended in parentheses, for example "CampName(12)".
      this.lblCampName.text = CampName(camp) + "(" + vo.units.Count + ")";
    }
  }

  public void DoUpdate()
  {
    updateDelegate();
  }

  private string CampName(CampType camp)
  {
    // The localization key comes from the camp's integer value; for example, camp 3 gives
    // "common.camp3".
    return DI18n.T("common.camp" + ((int)camp).ToString());
  }

  private bool IsMySelf(FFortressUnit unit)
  {
    return (vo.campType == App.ProxyMgr.PlayerProxy.player.campType)
        && (unit.name == App.ProxyMgr.PlayerProxy.player.name);
  }
}
