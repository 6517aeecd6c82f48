// Stands in for NGUI 3.x: UIRoot, the top of a UI tree, scaled so the screen is manualHeight units high.
using UnityEngine;

public class UIRoot : MonoBehaviour
{
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }
}
