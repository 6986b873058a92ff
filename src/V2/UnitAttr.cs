/*
 * Plain attribute holders: float stats for each troop unit and mostly double-precision stats for
 * each squad, with no behaviour.
 */
namespace V2
{
	public class UnitAttr
	{
		public float move_speed;
		public float max_speed;
		public float atk;
		public float def;
		public float hp;
		public float atk_radius;
		public float atk_speed;
	}
	
	public class SquadAttr
	{
		public float move_speed;
	    public double atk;
	    public double def;
	    public double hp;
        public double single_hp;
	    public double atk_radius;
	    public double atk_speed;
	};
}
