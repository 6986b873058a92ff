/// <summary>
/// The game's stat formulas: general stats from the GDS rows, troop stats with the general's
/// share and the boosts, and squad power. App.GameFormula holds the one in use.
/// </summary>
public interface IGameFormula
{
	// growth numbers are in ten-thousandths: 1234 is a ratio of 0.1234
	double GeneralEnhanceNumber2Ratio(int enhanceNumber);
	int CalculateGeneralFinalEnhance(int baseGrowRate, int enhanceGrowValue, int evolveGrowRate);

	int CalculateGeneralBaseAttack(int initial, float coefficient, int quality, int level);
	int CalculateGeneralBaseLife(int initial, float coefficient, int quality, int level);
	int CalculateGeneralBaseDefence(int initial, float coefficient, int quality, int level);
	int CalculateGeneralBaseLeadership(int initial, float coefficient, int quality, int level);

	int CalculateGeneralFinalAttack(int baseValue, int evolveIncrease, int finalGrowRate, double extra);
	int CalculateGeneralFinalLife(int baseValue, int evolveIncrease, int finalGrowRate, double extra);
	int CalculateGeneralFinalDefence(int baseValue, int evolveIncrease, int finalGrowRate, double extra);
	int CalculateGeneralFinalLeadership(int baseValue, int evolveIncrease);

	// boosts and buffs are fractions added to 1
	double CalculateTroopFinalAttack(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);
	double CalculateTroopFinalDefence(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);
	double CalculateTroopFinalLife(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);
	double CalculateTroopFinalAttackSpeed(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);
	double CalculateTroopFinalMoveSpeed(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);
	double CalculateTroopFinalRange(int troopBase, int generalValue, int generalLevel, double skillBoost, double buff);

	// ranged squads (archers) also count their range
	double CalculateSquadPower1(int unitQty, int generalLevel, double life, double attack, double defence,
		double attackSpeed, double moveSpeed, double range, double rangeMul, double generalMul);
	double CalculateSquadPower2(int unitQty, int generalLevel, double life, double attack, double defence,
		double attackSpeed, double moveSpeed, double range, double generalMul);
}
