// Stands in for the Android plug-in jp.co.lorvaren.systemplugin.SystemPlugin (a Java class the game
// reaches through AndroidJavaObject): the native loading view, which here only prints, and the phone's
// system language, which here is always English.
using System;

namespace jp.co.lorvaren.systemplugin
{
	public class SystemPlugin
	{
		public void OpenLoadingView () { Console.WriteLine("[SystemPlugin] loading view opened"); }

		public void CloseLoadingView () { Console.WriteLine("[SystemPlugin] loading view closed"); }

		public string GetSystemLanguage () { return "English"; }
	}
}
