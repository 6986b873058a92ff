// Stand-in for the MediaPlayerCtrl video plug-in: there is no video, so the clip starts with the
// component, plays for ClipSeconds of game time and then reports its end (OnEnd), unless stopped first.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();

	public const float ClipSeconds = 2f;

	public VideoEnd OnEnd;

	bool m_bPlaying;
	float m_EndAt;

	void Start()
	{
		m_bPlaying = true;
		m_EndAt = Time.time + ClipSeconds;
	}

	void Update()
	{
		if (!m_bPlaying || Time.time < m_EndAt)
			return;
		m_bPlaying = false;
		if (OnEnd != null)
			OnEnd();
	}

	public void Stop()
	{
		m_bPlaying = false;
	}
}
