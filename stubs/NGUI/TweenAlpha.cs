// Stands in for NGUI 3.x: TweenAlpha, a tween of the alpha of the widget on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value { get { return GetComponent<UIWidget>().alpha; } set { GetComponent<UIWidget>().alpha = value; } }

	protected override void Sample (float factor) { value = from + (to - from) * factor; }

	// Tweens the object's alpha from its current value to `alpha` (finished at once).
	static public TweenAlpha Begin (GameObject go, float duration, float alpha, float delay = 0f)
	{
		TweenAlpha comp = go.GetComponent<TweenAlpha>();
		comp.from = comp.value;
		comp.to = alpha;
		comp.Play(true);
		return comp;
	}
}
