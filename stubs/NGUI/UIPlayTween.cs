// Stands in for NGUI 3.x: UIPlayTween, which plays the tweens of its group on its object and then runs
// onFinished. Tweens finish at once, so onFinished runs at once; a Play made from within onFinished
// (a tween that plays itself again) runs on the next frame.
using System.Collections.Generic;
using UnityEngine;

public class UIPlayTween : MonoBehaviour
{
	public int tweenGroup = 0;

	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mFinishing;
	bool mReplay;
	bool mReplayForward;

	public void Play (bool forward)
	{
		if (mFinishing)
		{
			mReplay = true;
			mReplayForward = forward;
			return;
		}
		foreach (UITweener tw in GetComponents<UITweener>())
			if (tw.tweenGroup == tweenGroup) tw.Play(forward);
		mFinishing = true;
		EventDelegate.Execute(onFinished);
		mFinishing = false;
	}

	void Update ()
	{
		if (!mReplay) return;
		mReplay = false;
		Play(mReplayForward);
	}
}
