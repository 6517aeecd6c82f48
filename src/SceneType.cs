using UnityEngine;
/// <summary>
/// Scene type.
/// 
/// </summary>
public enum SceneType
{
    /// <summary>
    /// In StaticObj this means no load is pending. The other values map to scene names in
    /// SceneLoadStart.
    /// </summary>
    EMPTY = 0,
    SCENERY_SELECT = 110,

    WELCOME = 130,
	TUTORIAL = 131,

    SCENERY_SELECT_TEST = 200,

    TRACK_EDITOR = 201,           // during map edit(change base+* to layout)
	OPTIONS = 300,

    LICENSE = 301,
	COURSE_LIST = 400

}
