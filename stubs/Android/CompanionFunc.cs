// Stands in for the Android plug-in jp.co.lorvaren.companionplugin (Java classes the game reaches
// through AndroidJavaObject): CompanionFunc, the phone's account sign-in (here the user name is a setting
// and the token comes from the stand-in game server), the image and data pickers (here the picked file is
// a setting), the size of an image read from its file header, and the folder for exported .ted files;
// CompanionActivity, which the game only constructs. Results go back as the Java side sends them: by
// UnitySendMessage to "Companion Plugin" from another thread, so they arrive at the next frame.
using System;
using System.IO;
using UnityEngine;

namespace jp.co.lorvaren.companionplugin
{
	public class CompanionActivity
	{
	}

	public class SigninResult
	{
		public string onlineID = String.Empty;
		public string accessToken = String.Empty;
	}

	public class CompanionFunc
	{
		// The account on the phone; null = none, and the sign-in fails.
		public static string UserName;
		// The file the user picks in the image or data picker; null = the picker is closed without a pick.
		public static string PickPath;

		static SigninResult s_result = new SigninResult();

		public void SigninRequest() { Signin(); }

		public void SigninAsAnotherUserRequest() { Signin(); }

		void Signin()
		{
			if (UserName == null) { Send("SigninFailedCallback", ""); return; }
			Console.WriteLine("[CompanionFunc] signed in as " + UserName);
			s_result = new SigninResult { onlineID = UserName, accessToken = GameServer.IssueToken(UserName) };
			Send("SigninRequestCallback", "");
		}

		public SigninResult SigninGetResult() { return s_result; }

		public string GetDebugTedPath()
		{
			string path = Path.Combine(Application.persistentDataPath, "ted");
			Directory.CreateDirectory(path);
			return path;
		}

		public void OpenImageView() { Pick(); }

		public void OpenDataView() { Pick(); }

		void Pick()
		{
			if (PickPath != null) Send("OnImageCallback", PickPath);
			Send("OnGalleryCloseCallback", "");
		}

		public int GetImageWidth(string path) { return ImageSize(path)[0]; }

		public int GetImageHeight(string path) { return ImageSize(path)[1]; }

		// Width and height from a PNG's IHDR or a JPEG's SOF; -1 when the file is not such an image.
		static int[] ImageSize(string path)
		{
			try
			{
				byte[] b = File.ReadAllBytes(path);
				if (b.Length >= 24 && b[0] == 0x89 && b[1] == 'P' && b[2] == 'N' && b[3] == 'G')
					return new[] { b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23] };
				if (b.Length > 4 && b[0] == 0xFF && b[1] == 0xD8)
				{
					int i = 2;
					while (i + 8 < b.Length && b[i] == 0xFF)
					{
						int m = b[i + 1];
						if (m == 0xFF) { i++; continue; }
						if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
							return new[] { b[i + 7] << 8 | b[i + 8], b[i + 5] << 8 | b[i + 6] };
						i += 2 + (b[i + 2] << 8 | b[i + 3]);
					}
				}
			}
			catch (IOException) { }
			return new[] { -1, -1 };
		}

		// The Java side calls back from its own thread.
		static void Send(string method, string arg)
		{
			var thread = new System.Threading.Thread(() => Player.UnitySendMessage("Companion Plugin", method, arg));
			thread.Start();
			thread.Join();
		}
	}
}
