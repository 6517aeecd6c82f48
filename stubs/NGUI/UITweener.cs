// Stands in for NGUI 3.x: UITweener, the base of the tweens. There is no animation here: a tween
// reaches its end value at once and then switches itself off, as a finished NGUI tween does.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	// Which UIPlayTween plays this tween.
	public int tweenGroup = 0;

	// Sets the value for a point of the tween: 0 = from, 1 = to.
	protected abstract void Sample (float factor);

	public void Play () { Play(true); }

	public void Play (bool forward)
	{
		enabled = true;
		Sample(forward ? 1f : 0f);
		enabled = false;
	}

	public void ResetToBeginning () { Sample(0f); }
}
