/*
 * Runs effects that act every tick: DoUpdateBatch updates each one and removes those reporting
 * IsExpired after calling OnExpired, which exits the effect from its carrier.
 */
using System.Collections.Generic;

namespace V2 {
/**
* 持续作用类型的效果，每帧被Clock调用，向目标施加效果
*/
public class ContinuousEffect : Effect {

	IEffectTarget carrier;
	// 注意切忌不能传递ContinuousEffect到Unit类！（要传递到Unit类，请传递EffectData）
	public ContinuousEffect(EffectData ed) : base() {
		this.ed = ed;
	}

	/**
	* 批量刷新持续效果
	*/
	public static void DoUpdateBatch(List<ContinuousEffect> list, float dt) {
		// Update, expiry check and removal happen in one RemoveAll pass over the list.
		list.RemoveAll((ContinuousEffect obj) => {
			obj.DoUpdate(dt);

			if (obj.IsExpired) {
				obj.OnExpired();
				return true;
			} else {
				return false;
			}
		});
	}

	/**
	* 重写此方法来实现自定义的持续作用
	*/
	public virtual void DoUpdate(float dt) {}

	public bool IsExpired {
		get {
			return false;
		}
	}

	public void OnExpired() {
		Exit(carrier);
	}
}
}
