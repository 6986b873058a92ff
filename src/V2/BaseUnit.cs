/*
 * Base battlefield unit that holds its id, source data, position, owning squad and context, plus
 * two counters: hits taken (damageCount) and how many attackers currently target it
 * (attackerCount). Subclasses override IsDead, DoUpdate and the counter methods. Init must run
 * before use, because it stores the context and squad that later code reads. Events leave the unit
 * through a single signal handler, which CallSignalHandler invokes with the unit as the default
 * first argument.
 */
using System.Collections.Generic;
using UnityEngine;

namespace V2
{
	public class BaseUnit: IEffectTarget 
	{
		public int id;
		protected Context ctxRef;
		UnitData baseData;
		public SpaceInfo position;
		
		int attackerCount	=0;
		public int DamageCount
		{
			get { return damageCount; }
		}
		
		int damageCount		=0;
		public BaseSquad squadRef;
		
		protected List<ContinuousEffect> effects = new List<ContinuousEffect> ();
		public void AddEffect(ContinuousEffect eft)
		{
			effects.Add (eft);
		}
		public void RemoveEffect(string eftType)
		{
		}
		
		public bool IsValid
		{
			get{ return !IsDead;}
		}
		
		public int Id
		{
			get{ return id;}
		}
		public Context CtxRef 
		{
			get { return ctxRef;}
		}
		public UnitData BaseData 
		{
			get { return baseData;}
		}
		public BaseSquad SquadRef
		{
			get {return squadRef;}
		}
		
		public virtual void Init(BaseSquad squad, UnitData data, SpaceInfo pos, Context ctx)
		{
			ctxRef = ctx;
			squadRef = squad;

			id = data.unit_id;
			baseData = data;
			
			position = pos;
			// Sets the starting facing by faction: a squad whose FactionId equals the configured
			// attacker faction starts at angle 0, and any other squad starts at PI, the opposite
			// direction.
			position.angle = (squad.FactionId == ctx.cfg.attackerFactionId) ? 0 : Mathf.PI;
			
		}
		
		public virtual void Destroy()
		{
			
		}
		
		public virtual bool IsDead 
		{
			get {throw new System.NotImplementedException();}
		}
		
		//除了损伤目标标志外，还发出被击中signal，在相应的回调中处理目标改变的逻辑，防止在主逻辑中出现特殊处理代码。
		public virtual void IncDamageCount()
		{
			damageCount ++;
			CallSignalHandler("Hitted", this);
		}
		public virtual void DecDamageCount()
		{
			damageCount --;
		}
		public virtual void ResetDamageCount()
		{
			damageCount = 0;
		}
		
		//激活状态下，被选中为攻击目标的数量
		public int AttackerCount
		{
			get { return attackerCount;}
		}
		public virtual void IncAttackerCount()
		{
			attackerCount ++;
		}
		public virtual void DecAttackerCount()
		{
			attackerCount --;
		}
		public virtual void ResetAttackerCount()
		{
			attackerCount = 0;
		}
		
		public virtual void DoUpdate (Context ctx)
		{
			throw new System.NotImplementedException();
		}

		/// <summary>
		/// Does nothing when no handler is set. A null param1 is replaced by this unit, so handlers
		/// never receive a null first argument.
		/// </summary>
		protected void CallSignalHandler(string signalCode, object param1 = null, object param2 = null)
		{
			if(unitSignalHandler != null)
			{
				param1 = param1 == null? this: param1;
				unitSignalHandler(signalCode, param1, param2);
			}
		}
		
		Engine.SignalHandler unitSignalHandler;
		public void SetSignalHandler(Engine.SignalHandler handler)
		{
			unitSignalHandler = handler;
		}
		public void ClearSignalHandler()
		{
			unitSignalHandler = null;
		}
	}
}
