/*
 * Unity layer indexes as constants, each paired with a mask that has only that layer's bit set,
 * for calls that take a layer mask.
 */
using UnityEngine;
/// <summary>
/// Layer.
/// </summary>
public static class LayerName
{
    public const int Default = 0;
    public const int TransparentFX = 1;
    public const int IgnoreRaycast = 2;
//--- Reservation
    public const int Water = 4;
//---
    public const int UI = 5;
//--- Reservation
    public const int NGUIUI = 8;
//---
    public const int BG = 9;

//
    public const int DefaultMask = 0x1 << Default;
    /// <summary>
    /// For example, BGMask is 1 &lt;&lt; 9 = 512, and masks can be ORed together to cover several
    /// layers at once.
    /// </summary>
    public const int TransparentFXMask = 0x1 << TransparentFX;
    public const int IgnoreRaycastMask = 0x1 << IgnoreRaycast;
    public const int WaterMask = 0x1 << Water;
    public const int UIMask = 0x1 << UI;
    //Reservation
    public const int NGUIUIMask = 0x1 << NGUIUI;
    //---
    public const int BGMask = 0x1 << BG;
}
