/*
 * Display data for one squad in battle: its general and troop, screen position, camp, power,
 * quality and HP. Reset puts back the defaults of the fields it assigns, with names cleared to
 * empty strings rather than null, so one instance can be filled again.
 */
using UnityEngine;
public class SquadDisplayVO
{
    /// <summary>
    /// UNKNOWN is the default until a camp is assigned.
    /// </summary>
    public enum Camp
    {
        UNKNOWN = 0,
        ENEMY = 1,
        SELF = 2,
    }

    public bool isAttacker = false;
    public string generalName;
    public int generalLevel = 0;
    public uint generalEvolveTimes = 0;
    public string troopName;
    public int troopLevel = 0;
    public Vector2 screenPos;
    public Camp camp = Camp.UNKNOWN;
    public ulong power = 0;
    public int quality = 0;
    public float curHP = 0;
    public float maxHP = 0;

    public void Reset()
    {
        isAttacker = false;
        generalName = string.Empty;
        generalLevel = 0;
        generalEvolveTimes = 0;
        troopName = string.Empty;
        screenPos = Vector2.zero;
        camp = Camp.UNKNOWN;
        power = 0;
        quality = 0;
        curHP = 0;
        maxHP = 0;
    }
}
