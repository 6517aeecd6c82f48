/*
 * Edit modes that StaticObj keeps in a single field: plain edits in the 200s, errors at 300, menus
 * from 1000, point handling from 2000.
 */
using UnityEngine;

/// <summary>
/// Edit type.
/// 
/// </summary>
public enum EditType
{
    NOTHING = 0,

    ADD = 200,               //Add course

    MOVE = 210,

    ROTATE = 220,
    
    MAP_SCROLL = 230,
    
    MAP_ZOOM = 240,

    SEGMENT = 250,

    PUT_ERROR = 300,

    MENU_CP = 1000,
    MENU_SEGMENT = 1010,
    MENU_DECORATE = 1020,
    MENU_ITEM = 1030,
    
    POINT_SELECT = 2000,
    POINT_DRAG = 2020,
    POINT_D_N_D = 2030,
    
}
