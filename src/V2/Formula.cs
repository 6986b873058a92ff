/*
 * Turns attack, defense and timing values into the damage dealt over one time step. The two
 * subclasses differ only in how defense reduces damage, and both assert that the result is neither
 * negative nor NaN.
 */
using System;

namespace V2
{
	public abstract class BattleFormula
	{
		public abstract double CalculateDamage(double atk, double atk_speed, double total_hp, double single_hp, double def, int hero_level, double dt, double conter_restriction, double rnd);
	}

	public class ProductBattleFormula : BattleFormula 
	{
		public ProductBattleFormula() {
		}

		public override double CalculateDamage(double atk, double atk_speed, double total_hp, double single_hp, double def, int hero_level, double dt, double conter_restriction, double rnd) {
			// Attack is scaled by the unit count, taken as total health over per-unit health; 1000
			// total at 10 each counts as 100 units.
			double num = atk * (total_hp / single_hp);
			// The defense share is rounded to four places; def 30 at hero level 10 gives
			// 30/(40+5+50) ≈ 0.3158, so about 68% of the damage remains.
			double num2 = System.Math.Round(def / (def * 4.0 / 3.0 + 0.5 * (double)hero_level + 50.0), 4);
			double num3 = num * (1.0 - num2) * conter_restriction * rnd * atk_speed;
			double num4 = num3 * dt;
			Utils.Assert((num4 >= 0.0), string.Empty);
			Utils.Assert(!double.IsNaN(num4), string.Empty);
			return num4;
		} 
	}

	public class FTEBattleFormula : BattleFormula
	{
		public FTEBattleFormula() {
		}

		public override double CalculateDamage(double atk, double atk_speed, double total_hp, double single_hp, double def, int hero_level, double dt, double conter_restriction, double rnd) {
			double num = atk * (total_hp / single_hp);
            double num2 = System.Math.Pow(def, 1.2) + 0.6 * (double)hero_level + 50.0;
			// Here the remaining fraction is 1 − def/(def^1.2 + 0.6·level + 50); with def 0
			// nothing is removed.
			double num2_new = 1.0 - def / num2;
            double num3 = num * num2_new * conter_restriction * rnd * atk_speed;
			double num4 = num3 * dt;
			Utils.Assert((num4 >= 0.0), string.Empty);
			Utils.Assert(!double.IsNaN(num4), string.Empty);
			return num4;
		} 
	}
}
