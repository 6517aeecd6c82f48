// Stands in for NGUI 3.x: UIPanel, the container that draws and clips its widgets (nothing to draw here).
using UnityEngine;

public class UIPanel : MonoBehaviour
{
}
