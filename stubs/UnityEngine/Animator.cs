// Stand-in for Unity's Animator: no controller asset is here, so a state is what Play names; its clip
// (the controller's, if one is set, else one of AnimationClip's default length) runs with game time and speed.
using System;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal string m_Name;
		internal float m_NormalizedTime;
		internal float m_Length;

		public int shortNameHash { get { return Animator.StringToHash(m_Name ?? ""); } }
		public float normalizedTime { get { return m_NormalizedTime; } }
		public float length { get { return m_Length; } }
		public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
	}

	public struct AnimatorClipInfo
	{
		internal AnimationClip m_Clip;
		internal float m_Weight;

		public AnimationClip clip { get { return m_Clip; } }
		public float weight { get { return m_Weight; } }
	}

	public abstract class StateMachineBehaviour : Object
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateIK(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	// The controller asset: its states' clips.
	public class RuntimeAnimatorController : Object
	{
		public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
	}

	public class Animator : Behaviour
	{
		// No controller asset is here unless one is set.
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		AnimationClip m_Clip;		// the clip of the state playing, null before the first Play
		float m_StartNormalized;	// normalized time at m_StartTime
		float m_StartTime;
		float m_Speed = 1f;

		public float speed
		{
			get { return m_Speed; }
			set { m_StartNormalized = NormalizedTime; m_StartTime = Time.time; m_Speed = value; }
		}

		float NormalizedTime
		{
			get { return m_Clip == null ? 0f : m_StartNormalized + (Time.time - m_StartTime) * m_Speed / m_Clip.length; }
		}

		// Plays the state from normalizedTime; with none given, a state already playing goes on.
		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime)
		{
			if (float.IsNegativeInfinity(normalizedTime))
			{
				if (m_Clip != null && m_Clip.name == stateName) return;
				normalizedTime = 0f;
			}
			if (m_Clip == null || m_Clip.name != stateName) m_Clip = ClipOf(stateName);
			m_StartNormalized = normalizedTime;
			m_StartTime = Time.time;
		}

		// The controller's clip of that name, else a clip of the default length.
		AnimationClip ClipOf(string stateName)
		{
			if (runtimeAnimatorController != null)
				foreach (AnimationClip c in runtimeAnimatorController.animationClips)
					if (c != null && c.name == stateName) return c;
			return new AnimationClip { name = stateName };
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo
			{
				m_Name = m_Clip != null ? m_Clip.name : "",
				m_NormalizedTime = NormalizedTime,
				m_Length = m_Clip != null ? m_Clip.length : 1f,
			};
		}

		public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
		{
			if (m_Clip == null) return new AnimatorClipInfo[0];
			return new[] { new AnimatorClipInfo { m_Clip = m_Clip, m_Weight = 1f } };
		}

		// CRC-32 of the name, as Unity hashes state names.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}
	}
}
