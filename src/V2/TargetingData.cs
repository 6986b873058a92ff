/*
 * Describes what a skill aims at; the type says which of the squad or unit fields holds the
 * target.
 */
using System;
using System.Collections.Generic;

namespace V2 
{
	public class TargetingData
	{
		public SkillData.TargetType tp;
		
		// for squad
		public BaseSquad targetSquad;
		public List<BaseSquad> squadList;
		
		// for unit
		public BaseUnit targetUnit;
		public List<BaseUnit> unitList;
		
		// for point
		private SpaceInfo spaceInfo;
		
		public TargetingData(SkillData.TargetType tp) {
			this.tp = tp;
		}
		
		/// <summary>
		/// Only single-squad and single-unit targets can be checked; other types throw, and the
		/// matching target field must be set.
		/// </summary>
		public bool IsValid {
			get {
				switch(this.tp) {
				case SkillData.TargetType.SINGLE_SQUAD:
					return !this.targetSquad.IsDefeated;
				case SkillData.TargetType.SINGLE_UNIT:
					return !this.targetUnit.IsDead;
				default:
					throw new Exception();
				}
			}
		}
	}
	
}
