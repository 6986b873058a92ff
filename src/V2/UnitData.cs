/*
 * Per-unit input values carried in SquadData as commanderData and minionData: flags, movement,
 * combat stats, spacing values, asset names and a list of SkillData.
 */
using System.Collections.Generic;

namespace V2
{
	public class UnitData {
		public int unit_id;

        public bool is_attacker; // 是否攻击方

        public bool is_commander; // 是否指挥者


        public float move_speed; // 移动速度
        public float max_move_speed; // 最大移动速度
        public float atk; // 攻击力
        public float atk_speed; //攻击速度
        public float def; //防御力
        public float hp; // 生存值
        public float atk_radius; // （Archer类型）攻击半径

        public float maxAcceleration; // 最大加速度
        public float maxPalstanceFactor;

        public float territoryRadiusDesired;
		public float territoryRadiusAbsolute; 
		public float seperateDesire; //! 分离愿望

        public string prefabName_legacy = "battle_actor_v2";
		/// <summary>
		/// materialName_legacy and prefab_name start empty, while prefabName_legacy has a fixed
		/// default.
		/// </summary>
		public string materialName_legacy = string.Empty;

		public string prefab_name = string.Empty;


		public List<SkillData> skillDataList = new List<SkillData>();
	}
}
