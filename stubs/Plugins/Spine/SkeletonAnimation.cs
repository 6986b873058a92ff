// Stand-in for spine-unity's SkeletonAnimation and Spine's Skeleton: the skeleton's tint (R, G, B, A),
// no skeleton data and no drawing.
using UnityEngine;

namespace Spine
{
	public class Skeleton
	{
		public float R = 1f;
		public float G = 1f;
		public float B = 1f;
		public float A = 1f;
	}
}

public class SkeletonAnimation : MonoBehaviour
{
	Spine.Skeleton m_Skeleton;

	// Made on first use, so each component (and each clone) has its own.
	public Spine.Skeleton skeleton
	{
		get
		{
			if (m_Skeleton == null)
				m_Skeleton = new Spine.Skeleton();
			return m_Skeleton;
		}
	}
}
