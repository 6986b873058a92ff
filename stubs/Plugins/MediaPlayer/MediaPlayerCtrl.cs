// Stand-in for the MediaPlayerCtrl video plug-in: there is no video, so the clip starts with the
// component and reports its end (OnEnd) on the first frame it plays, unless stopped first.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();

	public VideoEnd OnEnd;

	bool m_bPlaying;

	void Start()
	{
		m_bPlaying = true;
	}

	void Update()
	{
		if (!m_bPlaying)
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
