/*
 * Maps logical battle coordinates (0 to 1000, centred at 500) onto world units spanning width by
 * height.
 */
using UnityEngine;

namespace V2
{
	public class BattleLayout
	{
		public const float logicHeight = 1000f;
		public const float logicWidth = 1000f;

		public const float height = 17.4f;

		public const float width = 30.933332f;

		// Layout
	    const float factorX = 0.030933332f;
	    const float factorY = 0.0174f;

		//--------------------------------------------------------------------
		// 逻辑位置转换到显示级位置
		//--------------------------------------------------------------------
		public static Vector3 GetActorPos(SpaceInfo si)
		{
			// x = 1000 gives 500 × 0.030933 ≈ 15.47, half of width. z is y scaled by 0.001.
			float x = (si.x - 500f) * factorX;
			float y = (si.y - 500f) * factorY;
			return new Vector3(x, y, y * 0.001f);
		}
	}
}
