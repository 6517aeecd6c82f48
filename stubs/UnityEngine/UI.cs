// Stands in for the Unity engine: the UnityEngine.UI namespace, which Photo.cs names but takes nothing from
// (a namespace reaches another assembly only through a type in it).
namespace UnityEngine.UI
{
	internal static class Namespace { }
}
