/*
 * Input data for one squad. Context.Init passes each entry to BaseSquad.CreateSquad, which picks
 * the class from type, and then to the squad's Init; the factionId values are compared with cfg
 * faction ids.
 */
using System.Collections.Generic;

namespace V2
{
	public class SquadData {
		public int id;
		public string troop_type_str;
		public int troop_level;
		public SquadType type;		// squas类型（加载时设置）
		public int factionId;	// squad所属的阵营
		public float x;
		public float y;
		public double atk;			// 攻击力
		public double def;			// 防御力
		public double move_speed;          // m/s
		public double atk_speed;           // 次/s
		public double hp;         
		public double unit_hp;         
		public double atk_radius; 

		public UnitData commanderData;	// 指挥者数据
        public List<UnitData> minionData = new List<UnitData>(); // 士兵数据

		public string general_name; 
		public int general_level; 
		public uint general_evolveTimes; 

		public bool willRush;
	}
}
