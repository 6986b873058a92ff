using System;

/// <summary>
/// The formulas written in code (no table drives them).
/// </summary>
public class HardcodeGameFormula : IGameFormula
{
	// a general lends this share of its stat to each unit of its squad
	const double GENERAL_SHARE = 0.1;

	public double GeneralEnhanceNumber2Ratio(int enhanceNumber)
	{
		return enhanceNumber / 10000d;
	}

	public int CalculateGeneralFinalEnhance(int baseGrowRate, int enhanceGrowValue, int evolveGrowRate)
	{
		return baseGrowRate + enhanceGrowValue + evolveGrowRate;
	}

	// level 1 gives the initial value; each level above adds the coefficient. The row is already
	// the one of the general's quality.
	int BaseStat(int initial, float coefficient, int level)
	{
		return (int)Math.Floor(initial + coefficient * (double)Math.Max(0, level - 1));
	}

	public int CalculateGeneralBaseAttack(int initial, float coefficient, int quality, int level)
	{
		return BaseStat(initial, coefficient, level);
	}

	public int CalculateGeneralBaseLife(int initial, float coefficient, int quality, int level)
	{
		return BaseStat(initial, coefficient, level);
	}

	public int CalculateGeneralBaseDefence(int initial, float coefficient, int quality, int level)
	{
		return BaseStat(initial, coefficient, level);
	}

	public int CalculateGeneralBaseLeadership(int initial, float coefficient, int quality, int level)
	{
		return BaseStat(initial, coefficient, level);
	}

	// (base + evolve bonus) grown by the growth ratio, plus a flat extra
	int FinalStat(int baseValue, int evolveIncrease, int finalGrowRate, double extra)
	{
		double v = (baseValue + evolveIncrease) * (1d + GeneralEnhanceNumber2Ratio(finalGrowRate)) + extra;
		return (int)Math.Floor(v);
	}

	public int CalculateGeneralFinalAttack(int baseValue, int evolveIncrease, int finalGrowRate, double extra)
	{
		return FinalStat(baseValue, evolveIncrease, finalGrowRate, extra);
	}

	public int CalculateGeneralFinalLife(int baseValue, int evolveIncrease, int finalGrowRate, double extra)
	{
		return FinalStat(baseValue, evolveIncrease, finalGrowRate, extra);
	}

	public int CalculateGeneralFinalDefence(int baseValue, int evolveIncrease, int finalGrowRate, double extra)
	{
		return FinalStat(baseValue, evolveIncrease, finalGrowRate, extra);
	}

	public int CalculateGeneralFinalLeadership(int baseValue, int evolveIncrease)
	{
		return baseValue + evolveIncrease;
	}

	// (troop value + the general's share) * (1 + skill boost + buff), never below 0
	double TroopStat(int troopBase, int generalValue, double skillBoost, double buff)
	{
		double v = (troopBase + generalValue * GENERAL_SHARE) * (1d + skillBoost + buff);
		return Math.Max(0d, v);
	}

	public double CalculateTroopFinalAttack(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		return TroopStat(troopBase, generalValue, skillBoost, buff);
	}

	public double CalculateTroopFinalDefence(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		return TroopStat(troopBase, generalValue, skillBoost, buff);
	}

	public double CalculateTroopFinalLife(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		return TroopStat(troopBase, generalValue, skillBoost, buff);
	}

	// attack speed is milliseconds per attack, so a boost shortens it
	public double CalculateTroopFinalAttackSpeed(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		double factor = 1d + skillBoost + buff;
		if (factor <= 0d) {
			return 0d;
		}
		return (troopBase + generalValue * GENERAL_SHARE) / factor;
	}

	public double CalculateTroopFinalMoveSpeed(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		return TroopStat(troopBase, generalValue, skillBoost, buff);
	}

	public double CalculateTroopFinalRange(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff)
	{
		return TroopStat(troopBase, generalValue, skillBoost, buff);
	}

	// attacks per second from milliseconds per attack
	static double AttacksPerSecond(double attackSpeed)
	{
		return attackSpeed > 0d ? 1000d / attackSpeed : 0d;
	}

	// per unit: damage per second + defence + life; the general's level adds 1% a level
	public double CalculateSquadPower2(int unitQty, int generalLevel, double life, double attack, double defence,
		double attackSpeed, double moveSpeed, double range, double generalMul)
	{
		double unit = attack * AttacksPerSecond(attackSpeed) + defence + life;
		return Math.Floor(Math.Max(0, unitQty) * unit * generalMul * (1d + generalLevel / 100d));
	}

	// as CalculateSquadPower2, with the damage also weighted by range (per 1000) times rangeMul
	public double CalculateSquadPower1(int unitQty, int generalLevel, double life, double attack, double defence,
		double attackSpeed, double moveSpeed, double range, double rangeMul, double generalMul)
	{
		double dps = attack * AttacksPerSecond(attackSpeed);
		double unit = dps * (1d + range * rangeMul / 1000d) + defence + life;
		return Math.Floor(Math.Max(0, unitQty) * unit * generalMul * (1d + generalLevel / 100d));
	}
}
