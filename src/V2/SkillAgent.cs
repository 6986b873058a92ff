/*
 * Holds a unit's skill executers, updates each one every tick and reports whether any is
 * executing. The first executing one in list order is the one treated as current.
 */
using System.Collections.Generic;

namespace V2 
{
	public class SkillAgent
	{
		public List<SkillExecuter> executers = new List<SkillExecuter>();

		public SkillAgent() {}
		
		public void AddExecuter(SkillExecuter e) {
			this.executers.Add(e);
		}
		
		public void RemoveExecuter(int idx) {
			SkillExecuter execter = this.executers[idx];
			if (execter.IsExecuting) {
				execter.Interrupt();
			}
			this.executers.RemoveAt(idx);
		}
		
		public void Update(float dt) {
			// The count is read once, so an executer added during an update is first updated on
			// the next tick.
			int cnt = this.executers.Count;
			for (int i = 0; i < cnt; i++) {
				this.executers[i].Update(dt);
			}
		}
		
		public bool IsBusy {
			get {
				foreach (SkillExecuter execter in this.executers) {
					if (execter.IsExecuting) {
						return true;
					}
				}
				return false;
			}
		}
		public SkillExecuter CurrentExecuter {
			get {
				foreach (SkillExecuter execter in this.executers) {
					if (execter.IsExecuting) {
						return execter;
					}
				}
				return null;
			}
		}
		public void Interrupt() {
			var executer = this.CurrentExecuter;
			if (executer != null) {
				executer.Interrupt();
			}
		}
	}
}
