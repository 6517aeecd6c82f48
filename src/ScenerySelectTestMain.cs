/*
 * Uses ScenerySelectMain unchanged under its own component name.
 */
using UnityEngine;

public class ScenerySelectTestMain : ScenerySelectMain
{
}
