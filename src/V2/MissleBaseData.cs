using System.Collections.Generic;

namespace V2
{
	/// <summary>
	/// Missle base data 弹道的基础数据. <br />
	/// Missle base data represent some basic info of a missle, include prefab name, scaleFactor, and so on.
	/// </summary>
	public class MissleBaseData
	{
		/// <summary>
		/// Distance per second; the step length each tick is initialSpeed times dt.
		/// </summary>
		public float initialSpeed;
		public float maxTravel;	// not use in logic, maxTravel* maxTravel.
		public string prefabName;
		public float scaleFactor;
		public float heightFactor;
		/// <summary>
		/// Launch height and the start height of the parabola.
		/// </summary>
		public float initialZ;	// will use as param in GetZDesire
		public List<EffectData> eftDataList = new List<EffectData>();
	}
}
