/*
 * Spins Sprite/Sprite by -20 degrees once every four Update calls, wrapping the angle back above
 * -360.
 */
using UnityEngine;
public class LoadingInstance : MonoBehaviour {

	private int counter;
	private float angle;

	void Update () {
		if (counter < 3) {
			counter++;
		}
		else {
			counter = 0;
			angle -= 20.0f;
			if ( angle < -360.0f ) {
				angle += 360.0f;
			}
			Transform tr = GameObject.Find("Sprite/Sprite").transform;
			tr.localEulerAngles = new Vector3( 0, 0, angle );
		}
	}
}
