/*
 * Effect target that ignores added and removed effects and always reports itself valid.
 */
using UnityEngine;

namespace V2 {
	public class Field : IEffectTarget {
		public Field() {
		}

		public void AddEffect(ContinuousEffect eft) {
		}

		public void RemoveEffect(string eftType) {
		}

		public bool IsValid { get { return true; } }
	}
}
