/*
 * Holds the live battle display data that the battle UI reads. This covers the actor root's screen
 * position, per-squad and per-building display entries, each side's total HP, side colours and
 * names, and the seconds left.
 */
using System.Collections.Generic;
using UnityEngine;


public class BattleUIProxy : Proxy
{
    public Vector2 actorRootScreenPos;
    public Dictionary<string, SquadDisplayVO> squadsInfo;
    public Dictionary<string, BuildingDisplayVO> buildingsInfo;
    public double attackerTroopsMaxHP;
	public double attackerTroopsCurHP;
    public double defenderTroopsMaxHP;
    public double defenderTroopsCurHP;
	public Color colorAttacker;
	public Color colorDefender;
	/// <summary>
	/// Starts at -1 until a value is written.
	/// </summary>
	public int battleSecondLeft = -1;
	public string attackerName = string.Empty;
	public string defenderName = string.Empty;

    /// <summary>
    /// The dictionaries exist only between DoInit and DoDestroy. DoDestroy clears them and then
    /// sets them to null, so anything reading them after destroy gets null.
    /// </summary>
    public override void DoInit()
    {
        squadsInfo = new Dictionary<string, SquadDisplayVO>();
        buildingsInfo = new Dictionary<string, BuildingDisplayVO>();
    }
    
    public override void DoDestroy()
    {
        squadsInfo.Clear();
        buildingsInfo.Clear();
        squadsInfo = null;
        buildingsInfo = null;
    }
}
