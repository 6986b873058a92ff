/*
 * Polls the Animator on layer 0 every physics step and raises begin and end callbacks with clip
 * names. A change of state hash ends the previous clip and begins the new one. A change in the
 * whole-number part of normalized time reports an end: on every pass when looping is set, and
 * otherwise only once per state.
 */
using UnityEngine;
using System;

public class AnimatorObserver : MonoBehaviour
{
	private int _prePass = 0;
    private int _preStateHash = 0;
    private string _preClipName;
    private Animator _animator;
    public Action<string> onAnimationBegin;
    public Action<string> onAnimationEnd;
    public bool looping;

    void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    void FixedUpdate() {

        if (_animator == null)
{
    
            return;
        }

        AnimatorClipInfo[] clipInfoArr = _animator.GetCurrentAnimatorClipInfo(0);

        foreach (AnimatorClipInfo clipInfo in clipInfoArr)
        {

            // Clips that are blending in or out have a weight below 1 and are skipped, so no
            // callbacks fire during a cross-fade.
            if (clipInfo.weight < 1)
            {
                continue;
            }

            string clipName = clipInfo.clip.name;
            AnimatorStateInfo stateInfo = _animator.GetCurrentAnimatorStateInfo(0);
            int stateHash = stateInfo.shortNameHash;

            if (stateHash != _preStateHash)
            {

                if (!string.IsNullOrEmpty(_preClipName) && onAnimationEnd != null)
                {
                    onAnimationEnd(_preClipName);
                }

                _prePass = 0;
                _preStateHash = stateHash;

                if (onAnimationBegin != null)
				{
                    onAnimationBegin(clipName);
				}
                
				_preClipName = clipName;
            }

            // Example without looping: normalizedTime 1.02 gives pass 1, which differs from 0, so
            // onAnimationEnd fires and _prePass becomes 1. After that the check against 0 blocks
            // further ends until the state changes.
            int thisPass = Mathf.FloorToInt(stateInfo.normalizedTime);
			if (looping || _prePass == 0)
			{
	            if (thisPass != _prePass)
	            {
	                if (onAnimationEnd != null)
					{
	                    onAnimationEnd(clipName);
					}
	                
					_prePass = thisPass;
	            }
			}
        }
    }
}
