// Stands in for the Android plug-in jp.co.lorvaren.systemplugin.SystemPlugin (a Java class the game
// reaches through AndroidJavaObject): the native loading view, which here only prints, and the phone's
// system language, which here is a setting.
using System;

namespace jp.co.lorvaren.systemplugin
{
	public class SystemPlugin
	{
		// The language the phone reports: English; neither the start program nor the tests change it.
		public static string Language = "English";

		public void OpenLoadingView () { Console.WriteLine("[SystemPlugin] loading view opened"); }

		public void CloseLoadingView () { Console.WriteLine("[SystemPlugin] loading view closed"); }

		public string GetSystemLanguage () { return Language; }
	}
}
