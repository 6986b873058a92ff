/*
 * One player row in a fortress camp list. It shows a waiting or fighting icon, the name with a
 * position suffix, and the unit's power. While the unit fights, the power is interpolated linearly
 * from power at startAt to endPower at endAt, using server time in milliseconds. SetData fills the
 * row, and DoUpdate redraws the power and a bar showing the fraction of power lost.
 */
using System;
using UnityEngine;
using proto_structs;

public class FortressBattleListItem : MonoBehaviour
{
  public UISprite sprState;

  public UILabel lblPlayerName;

  public UILabel lblPlayerPower;

  public GUIAnchor anchor;

  public UIProgressBar pbPower;

  public UISprite sprPbFg;

  private FFortressUnit vo;

  public int Height
  {
    get
    {
      return Mathf.FloorToInt(this.anchor.Height);
    }
  }

  public void SetData(FFortressUnit unit, Color color)
  {
    this.vo = unit;
    this.sprState.spriteName = unit.isWait ? "com_icon_time" : "icon_battle_Warnings";

    string suffix = "";
    // Positions 0 to 3 get the suffixes "[A]" to "[D]"; any other position gets no suffix.
    if (unit.position >= 0 && unit.position < positionSuffix.Length) {
      suffix = positionSuffix[unit.position];
    }

    // Fixed string appended.
    lblPlayerName.text = unit.name + suffix;
    lblPlayerPower.text = this.ForgeRealtimePower().ToString();
    this.sprPbFg.color = color;
  }

  private static string[] positionSuffix =
  {
    "[A]", "[B]", "[C]", "[D]"
  };

  private long ForgeRealtimePower()
  {
    // Waiting units, or a missing application proxy, show the stored power unchanged.
    if (this.vo.isWait) {
      return this.vo.power;
    } else if (null == App.ProxyMgr || App.ProxyMgr.ApplicationProxy == null) {
      return this.vo.power;
    }

    // 时间边界条件
    long nowMs = (long)App.ProxyMgr.ApplicationProxy.CurrentServerTimeMS;
    // startAt and endAt are in seconds and are scaled to milliseconds to compare with server time.
    long startMs = this.vo.startAt * 1000;
    long endMs = this.vo.endAt * 1000;
    if (nowMs < startMs) {
      return vo.power;
    } else if (nowMs > endMs) {
      return vo.endPower;
    }

    // 当前血量=当前真实剩余血量比例*前后剩余血量差+剩余血量比例低值
    double ratio = (double)(nowMs - startMs) / (endMs - startMs);
    // Math.Floor保证单调性
    return (long)Math.Floor(vo.endPower * ratio + vo.power * (1 - ratio));
  }

  public void DoUpdate()
  {
    if (this.vo.isWait) {
      Utils.SetActive(this.pbPower.gameObject, false);
    } else {
      Utils.SetActive(this.pbPower.gameObject, true);
      long forgeRealtimeVal = this.ForgeRealtimePower();
      this.lblPlayerPower.text = forgeRealtimeVal.ToString();
      // The bar shows the fraction of power lost. Example: from 1000 down to 800, the value is
      // 0.2.
      this.pbPower.value = 1.0f - (float)((double)forgeRealtimeVal / (double)vo.power);
    }
  }
}
