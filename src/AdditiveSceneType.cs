using UnityEngine;
/// <summary>
/// Scene type.
/// 
/// </summary>
public enum AdditiveSceneType
{
    /// <summary>
    /// This is -1 here, while SceneType.EMPTY is 0.
    /// </summary>
    EMPTY = -1,

    LAYOUT = 203,                // base + edit
    DECORATE = 204,              // base + decorate + confirmation
    HOME_STRAIGHT_SELECT = 206,  // base + edit
    HOME_STRAIGHT_CREATE = 207,
    PHOTO               = 208,
	MAPGUIDE			 = 220,
	MESSAGE_BOX			 = 231,
}
