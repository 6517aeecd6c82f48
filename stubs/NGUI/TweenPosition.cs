// Stands in for NGUI 3.x: TweenPosition, a tween of its object's local position. From and to start at
// the position the object has when the tween is added, as the editor sets them.
using UnityEngine;

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	void Awake () { from = to = value; }

	protected override void Sample (float factor) { value = from + (to - from) * factor; }

	// Tweens the object from its current position to `pos` (finished at once).
	static public TweenPosition Begin (GameObject go, float duration, Vector3 pos)
	{
		TweenPosition comp = go.GetComponent<TweenPosition>();
		comp.from = comp.value;
		comp.to = pos;
		comp.Play(true);
		return comp;
	}
}
