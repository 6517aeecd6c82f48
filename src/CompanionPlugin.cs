/*
 * Bridges Unity to an Android Java plugin for two jobs: picking image or data files for an
 * EditMain, and a two-stage sign-in followed by uploads. Signin asks the Java side to sign in and
 * sets the shared static status to SEN_SIGNIN. The Java side then reports through
 * SigninRequestCallback, SigninFailedCallback or SigninCanceledCallback. A successful result posts
 * the access token to the server, and a matching online ID moves the status to ONLINE while
 * keeping the cookie. Upload works only in ONLINE and sends that cookie and ID. Callers register
 * their result callbacks through SetCallBackSignin and SetCallBackUpload before starting either
 * flow.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Lorvaren;

public class CompanionPlugin : SingletonMonoBehaviour<CompanionPlugin>
{
	public delegate void CallBack();
	public delegate void CallBackWithMessage(string message);
	
	/// <summary>
	/// Sign-in state machine: SEN_SIGNIN while waiting for the Java result, GT6_SIGNIN while the
	/// server request is outstanding. ERROR and OFFLINE both count as offline, so Signin may start
	/// again from either.
	/// </summary>
	private enum Progress {
		ERROR = -1,
		OFFLINE = 0,
		SEN_SIGNIN = 1,
		GT6_SIGNIN = 2,
		ONLINE = 100,
	}

	
	/// <summary>
	/// Set by openNativeGallary and openNativeFiler and cleared by OnGalleryCloseCallback;
	/// OnImageCallback does nothing while it is null.
	/// </summary>
	private EditMain m_main;
	private CallBack m_signinCallback = null;
	private CallBack m_signinErrorCallback = null;
	private CallBack m_signinCanceledCallback = null;
	private CallBack m_uploadCallback = null;
	private CallBackWithMessage m_uploadErrorCallback = null;
	private CallBack m_uploadCanceledCallback = null;

	private static readonly string URL = "https://api.companion.example/jp/api/gt6/";
	
	private static AndroidJavaObject m_activity;
	
	private struct SigninResult {
		public string onlineID;
		public string accessToken;
	};
	/// <summary>
	/// Filled by SigninGetResult from the Java result object; its onlineID must equal the one the
	/// server returns for sign-in to succeed.
	/// </summary>
	private static SigninResult m_signinResult;
	
	/// <summary>
	/// Online ID returned by the server, sent as user_id on upload.
	/// </summary>
	private static string m_onlinID;
	/// <summary>
	/// First ';'-separated segment of the server's SET-COOKIE header, sent as the Cookie header on
	/// upload.
	/// </summary>
	private static string m_cookie;

	/// <summary>
	/// Static, so it outlives any single instance; every change goes through SetSigninStatus, which
	/// also updates the ForceAnotherUser preference.
	/// </summary>
	private static Progress m_status = Progress.OFFLINE;

	/// <summary>
	/// Replaces all three callbacks at once; any of them may be null because every call site checks
	/// before invoking.
	/// </summary>
	public void SetCallBackSignin(CallBack singinCallback, CallBack signinErrorCallback, CallBack signinCanceledCallback) {
		m_signinCallback = singinCallback;
		m_signinErrorCallback = signinErrorCallback;
		m_signinCanceledCallback = signinCanceledCallback;
	}
	
	public void SetCallBackUpload(CallBack uploadCallback, CallBackWithMessage uploadErrorCallback, CallBack uploadCanceledCallback) {
		m_uploadCallback = uploadCallback;
		m_uploadErrorCallback = uploadErrorCallback;
		m_uploadCanceledCallback = uploadCanceledCallback;
	}

	/// <summary>
	/// When more than one object tagged CompanionPlugin exists, this instance destroys its own
	/// GameObject, so a duplicate created by a later scene load does not replace the surviving one.
	/// Only the surviving instance resets the static sign-in fields.
	/// </summary>
	public void Awake() {
		//一端破壊してる対応
		GameObject[] objCompanionPluginList = GameObject.FindGameObjectsWithTag ("CompanionPlugin");
		if (objCompanionPluginList.Length > 1) {
			Destroy(this.gameObject);
		} else {
			
			DontDestroyOnLoad(this.gameObject);
			
			m_activity = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionActivity");
			
			m_signinResult.onlineID = String.Empty;
			m_signinResult.accessToken = String.Empty;
			
			m_onlinID = String.Empty;
			m_cookie = String.Empty;
		}
	}

	/// <summary>
	/// Each Java helper here builds a fresh CompanionFunc object and disposes it through using once
	/// the single call returns.
	/// </summary>
	private static void SigninRequest() {
		using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) {
			companionFunc.Call("SigninRequest");
		}
	}
	
	private static void SigninAsAnotherUserRequest() {
		using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) {
			companionFunc.Call("SigninAsAnotherUserRequest");
		}
	}
	
	/// <summary>
	/// Copies onlineID and accessToken from the Java result object into the static struct that
	/// SigninRequestCallback then checks.
	/// </summary>
	private static void SigninGetResult() { 
		using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) {
			using (AndroidJavaObject result = companionFunc.Call<AndroidJavaObject>("SigninGetResult")) {
				m_signinResult.onlineID = result.Get<string>("onlineID");
				m_signinResult.accessToken = result.Get<string>("accessToken");
			}
		}
	}

	public string GetDebugTedPath() {
		string retstr = string.Empty;
		using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) {
			retstr = companionFunc.Call<string>("GetDebugTedPath");
		}
		return retstr;
	}

	/// <summary>
	/// ギャラリービューの表示（activity start）
	/// </summary>
	public void	openNativeGallary(EditMain i_main){
		// Storing the EditMain first lets the later OnImageCallback deliver the picked file;
		// exceptions from the Java bridge are logged and swallowed.
		m_main=i_main;
		try {
			Debug.Log ("## CompanionPlugin openNativeGallary start");
				using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) { 
				if(companionFunc!=null)
				{
					Debug.Log ("## CompanionPlugin openNativeGallary start");
					companionFunc.Call("OpenImageView");
				}
				Debug.Log ("## CompanionPlugin cls end");
			}
		} catch (Exception e) {
			Debug.Log("## error" + e.ToString());
		}
	}
	
	/// <summary>
	/// データビューの表示（activity start）
	/// </summary>
	public void	openNativeFiler(EditMain i_main){
		// Same pattern as openNativeGallary, but opens the data view; the resulting path also
		// arrives through OnImageCallback.
		m_main = i_main;
		try {
			using (AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc")) { 
				if (companionFunc == null) {
					return;
				}
				companionFunc.Call ("OpenDataView");
			}
		} catch (Exception e) {
			Debug.Log("## error" + e.ToString());
		}	
	}

	/// <summary>
	/// 画像情報：幅取得
	/// </summary>
	public int GetImageWidth(string path)
	{
		int tmpWidth = 0;
		using(AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc"))
		{
			tmpWidth = companionFunc.Call<Int32>("GetImageWidth",path);
		}
		return tmpWidth;
	}
	
	/// <summary>
	/// 画像情報：高さ取得
	/// </summary>
	public int GetImageHeight(string path)
	{
		int tmpHeight = 0;
		using(AndroidJavaObject companionFunc = new AndroidJavaObject("jp.co.lorvaren.companionplugin.CompanionFunc"))
		{
			tmpHeight = companionFunc.Call<Int32>("GetImageHeight",path);
		}
		return tmpHeight;
	}
	
	/// <summary>
	/// 画像セット（処理結果通知受け取り）
	/// </summary>
	public void OnImageCallback(string path)
	{
		Debug.Log("## CompanionPlugin OnImageCallback!! :" + path);
		//null回避
		if (path == string.Empty)
		{
			return;
		}

		if(m_main!=null)
		{
			string ext=System.IO.Path.GetExtension(path).ToLower();

			bool isSuccess=false;

			Texture2D bgTexture=null;
            System.IO.FileStream fs=null;
            double bgMapScale=0.0;
			switch(ext)
			{
			case ".gpx":
				bgTexture=LocationImporter.ImportGPX(path, ref bgMapScale);
                try
                {
                    //Texture2D→PNG
                    byte[] bgBytes = bgTexture.EncodeToPNG();

                    fs = new System.IO.FileStream(Application.persistentDataPath+"/tmp.png", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fs.Write(bgBytes, 0, bgBytes.Length);
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message + "\n" + e.StackTrace);
                    isSuccess = false;
                    // Leaves the switch with isSuccess still false, skipping ReadTexture; the
                    // finally block still closes the stream first.
                    break;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }

				// FileMode.Create overwrites the same tmp.png on every import, so each GPX or KML
				// import replaces the previous file.
				isSuccess=m_main.ReadTexture(Application.persistentDataPath+"/tmp.png", true);
                //背景画像初期設定(初期サイズは小さくし、座標を合わせた場合のみ拡げる)
                m_main.SetBGScale(bgMapScale);
				break;
			case ".kml":
				bgTexture=LocationImporter.ImportKML(path, ref bgMapScale);
                try
                {
                    //Texture2D→PNG
                    byte[] bgBytes = bgTexture.EncodeToPNG();

                    fs = new System.IO.FileStream(Application.persistentDataPath + "/tmp.png", System.IO.FileMode.Create, System.IO.FileAccess.Write);
                    fs.Write(bgBytes, 0, bgBytes.Length);
                }
                catch (Exception e)
                {
                    Debug.Log(e.Message + "\n" + e.StackTrace);
                    isSuccess = false;
                    break;
                }
                finally
                {
                    if (fs != null)
                    {
                        fs.Close();
                    }
                }

                isSuccess = m_main.ReadTexture(Application.persistentDataPath + "/tmp.png", true);
                //背景画像初期設定(初期サイズは小さくし、座標を合わせた場合のみ拡げる)
                m_main.SetBGScale(bgMapScale);
                break;
			case ".jpg":
			case ".png":
				isSuccess=m_main.ReadTexture(path, false);
				break;
			default:
				//他の形式の場合は成功しない
				isSuccess=false;
				break;
			}

			if(isSuccess)
			{
				//ギャラリー閉じる
				m_main.closeMenuTop();

				//写真管理シーンに遷移
				m_main.ChangeScene(AdditiveSceneType.PHOTO);
			}
			else
			{
				//エラー
				if(! StaticObj.m_dialogManager.isActive())
				{
					StaticObj.m_dialogManager.Open
					(
						DialogManager.DialogMode.OK,
						Localization.Get("ERROR"),
						Localization.Get("ERROR_INVALID_FILE_TYPE"),
						null
					);
				}
			}
		}
	}
	
	/// <summary>
	/// 画像閲覧終了（処理結果通知受け取り）
	/// </summary>
	public  void OnGalleryCloseCallback(){
		//自分参照解除
		m_main=null;
	}

	/// <summary>
	/// Ignored unless the status is SEN_SIGNIN, so only the flow started by Signin or
	/// SigninAsAnotherUser continues here.
	/// </summary>
	public void SigninRequestCallback() {
		if (m_status != Progress.SEN_SIGNIN) {
			//SENサインインのプロセス中でない
			return;
		}
		
		SigninGetResult ();
		// The token itself is never logged; only "***" shows that one was received.
		Debug.Log(String.Format("onlineID \"{0}\" accessToken \"{1}\"", m_signinResult.onlineID, String.IsNullOrEmpty(m_signinResult.accessToken) ? "" : "***"));
		NGUIDebug.Log(String.Format("onlineID \"{0}\" accessToken \"{1}\"", m_signinResult.onlineID, String.IsNullOrEmpty(m_signinResult.accessToken) ? "" : "***"));
		if (m_signinResult.accessToken == String.Empty) {
			//SENサインインできなかった
			Debug.LogWarning("SENサインインに失敗した");

			SetSigninStatus(Progress.ERROR);

			if(m_signinErrorCallback != null) {
				m_signinErrorCallback();
			}
			return ;
		}

		// Status becomes GT6_SIGNIN before the request, so a repeated callback in the meantime is
		// ignored by the check above.
		SetSigninStatus (Progress.GT6_SIGNIN);

		//サインイン
		WWWKit.WWWClient client = new WWWKit.WWWClient(this, URL + "signin/");
		client.AddData("token", m_signinResult.accessToken);
		client.AddData("job", "1");
		client.successCallback = delegate(WWW www)
		{
			string json = www.text;
			Hashtable table = (Hashtable)NGUIJson.jsonDecode(json);
			m_onlinID = (string)table["online_id"];
			NGUIDebug.Log("onlineID from GT server:" + m_onlinID );
			
			if (m_signinResult.onlineID != m_onlinID) {
				//２つの比較値が不一致
				NGUIDebug.Log("オンラインIDが不一致 \"" + m_signinResult.onlineID + "\":\"" + m_onlinID + "\"" );
				
				SetSigninStatus(Progress.ERROR);
				
				if(m_signinErrorCallback != null) {
					m_signinErrorCallback();
				}
			}
			else {
				//debug用ヘッダー標示
				foreach (KeyValuePair<string,string> kvp in www.responseHeaders) {
					if (kvp.Key == "SET-COOKIE") {
						continue;
					}
					Debug.Log(kvp.Key+" "+kvp.Value);
				}
				if (www.responseHeaders.ContainsKey("SET-COOKIE")) {
					//トークンがあったので取り出す
					string[] set = www.responseHeaders["SET-COOKIE"].Split(";"[0]);
					if (set.Length > 0) {
						m_cookie = set[0];
					}
				}
				NGUIDebug.Log("Cookie:" + (String.IsNullOrEmpty(m_cookie) ? "" : "***"));
				
				SetSigninStatus(Progress.ONLINE);
				
				if(m_signinCallback != null) {
					m_signinCallback();
				}
			}
		};
		
		//request　異常発生で呼ばれるcallback
		client.errorCallback = delegate(WWW www)
		{
			Debug.Log("signin:" + www.error);
			NGUIDebug.Log("signin:" + www.error);
			SetSigninStatus(Progress.ERROR);
			
			if(m_signinErrorCallback != null) {
				m_signinErrorCallback();
			}
			
			int status = -1;
			if (www.responseHeaders.Count > 0) {
				status = int.Parse(www.responseHeaders["STATUS"].Split(' ')[1]);
			}
			string json = string.Empty;
			if (www.responseHeaders.ContainsKey("X-GTCOM-JSON")) {
				json = www.responseHeaders["X-GTCOM-JSON"];
			}
			onError (status, json);
		};
		
		client.timeout = 10.0f;
		// A timeout returns to OFFLINE rather than ERROR, so the ForceAnotherUser preference is
		// left unchanged and the cancel callback is used.
		client.timeoutCallback = delegate()
		{
			NGUIDebug.Log("signin Timed out");
			
			SetSigninStatus(Progress.OFFLINE);
			
			if(m_signinCanceledCallback != null) {
				m_signinCanceledCallback();
			}
		};
		client.Request();
	}

	public void SigninFailedCallback() {
		//サインイン失敗
		SetSigninStatus (Progress.ERROR);

		//サインイン失敗
		if(m_signinErrorCallback != null) {
			m_signinErrorCallback();
		}
	}

	
	/// <summary>
	/// A cancel is treated like a failure: ERROR sets ForceAnotherUser to 1, so the next Signin
	/// uses the another-user request.
	/// </summary>
	public void SigninCanceledCallback() {
		//取り消しはエラーにする
		SetSigninStatus (Progress.ERROR);

		if(m_signinErrorCallback != null) {
			m_signinErrorCallback();
		}
	}

	/// <summary>
	/// SENサインイン状態セット
	/// </summary>
	private void SetSigninStatus(Progress st) {
		switch (st) {
		case Progress.ERROR:
			PlayerPrefs.SetInt("ForceAnotherUser", 1);
			break;
		case Progress.ONLINE:
			PlayerPrefs.SetInt("ForceAnotherUser", 0);
			break;
		default:
			break;
		}
		m_status = st;
	}
	
	/// <summary>
	/// SENサインイン状態がサインイン中か
	/// </summary>
	public bool IsSignin() {
		return (m_status == Progress.ONLINE);
	}

	/// <summary>
	/// SENサインイン状態がオフラインか
	/// </summary>
	private bool IsOffline() {
		return (m_status == Progress.ERROR || m_status == Progress.OFFLINE);
	}

	/// <summary>
	/// 前に別ユーザーでサインインしているか
	/// </summary>
	private bool IsForcedAnotherUser() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so without a stored preference only an
		// ERROR status forces the another-user request.
		return (m_status == Progress.ERROR || PlayerPrefs.GetInt("ForceAnotherUser") == 1);
	}
	
	/// <summary>
	/// SENの画面を出して、サインイン処理を行う
	/// </summary>
	public void Signin() {
		
		if (!IsOffline()) {
			Debug.Log ("OFFLINEじゃない:" + m_status);
			
			if(m_signinErrorCallback != null) {
				m_signinErrorCallback();
			}
			return ;
		}
		
		if (IsForcedAnotherUser()) {
			SetSigninStatus(Progress.SEN_SIGNIN);
			SigninAsAnotherUserRequest ();
		}
		else {
			SetSigninStatus(Progress.SEN_SIGNIN);
			SigninRequest ();
		}
	}

	/// <summary>
	/// サインアウト
	/// </summary>
	public void Signout() {
		SetSigninStatus(Progress.OFFLINE);
		
		m_signinResult.onlineID = String.Empty;
		m_signinResult.accessToken = String.Empty;
		
		m_onlinID = String.Empty;
		m_cookie = String.Empty;

		PlayerPrefs.SetInt ("ForceAnotherUser", 1);
	}

	/// <summary>
	/// 切り替えるためサインアウトしてサインイン
	/// </summary>
	public void SigninAsAnotherUser() {
		Signout ();
		
		SetSigninStatus(Progress.SEN_SIGNIN);
		SigninAsAnotherUserRequest ();
	}

	/// <summary>
	/// Requires ONLINE; otherwise it reports an error with an empty message. It sends the cookie,
	/// user ID, title and the bytes as a file part with a fixed name and the octet-stream type.
	/// </summary>
	public void Upload(ref byte[] bytes, string title)
	{
		if (!IsSignin()) {
			//まだサインインしていない
			Debug.Log("ONLINEじゃない:" + m_status);
			if(m_uploadErrorCallback != null) {
				m_uploadErrorCallback(String.Empty);
			}

			return ;
		}

		//アップロード
		WWWKit.WWWClient client = new WWWKit.WWWClient(this, URL+"course/");
		client.AddHeader("Cookie", m_cookie);
		client.AddData("job", "1");
		client.AddData("user_id", m_onlinID);
		client.AddData("title", title);
		client.AddBinaryData("data", bytes, "gt6.ted", "application/octet-stream");
		
		client.successCallback = delegate(WWW www)
		{
			NGUIDebug.Log("upload:" + www.text);
			if (m_uploadCallback != null) {
				m_uploadCallback();
			}
		};
		
		//request　異常発生で呼ばれるcallback
		client.errorCallback = delegate(WWW www)
		{
			NGUIDebug.Log("upload:" + www.error);
			
			//念のためSENサインイン状態の初期化
			SetSigninStatus(Progress.OFFLINE);

			if (m_uploadErrorCallback != null) {
				string json = string.Empty;
				if (www.responseHeaders.ContainsKey("X-GTCOM-JSON")) {
					json = www.responseHeaders["X-GTCOM-JSON"];
				}
				m_uploadErrorCallback(json);
			}
		};
		
		client.timeout = 10.0f;
		// A timeout leaves the sign-in status unchanged.
		client.timeoutCallback = delegate()
		{
			NGUIDebug.Log("upload Timed out");
			
			if (m_uploadCanceledCallback != null) {
				m_uploadCanceledCallback();
			}
			
		};
		
		client.Request ();
		NGUIDebug.Log ("upload");
	}
	
	
	/// <summary>
	/// For codes below 500 with non-empty JSON, an auth_error value replaces the HTTP code, so 401
	/// with {"auth_error":2} becomes 2 and shows ERROR_NOT_GT6_USER. Codes 593 and 599 show the
	/// maintenance message. Any other code goes into ERROR_UNKNOWN, such as -1 when no headers
	/// arrived. OpenOrReplace replaces any dialog already showing.
	/// </summary>
	private void onError(int status, string json) {
		
		int errorCode = status;
		
		Hashtable table = null;
		if (errorCode < 500 && ! string.IsNullOrEmpty(json)) {
			table = NGUIJson.jsonDecode(json) as Hashtable;
			//サーバーエラーは、auth_errorは何も入っていないのでそのまま、またJSONがnullの場合もそのまま
			if (table != null && table.ContainsKey("auth_error")) {
				errorCode = Convert.ToInt32(table["auth_error"]);
			}
		}

		string message = string.Format (Localization.Get ("ERROR_UNKNOWN"), errorCode);
		switch (errorCode) {
		case 1:
			message = Localization.Get ("ERROR_NOT_SIGNED_IN");
			break;
		case 2:
			message = Localization.Get ("ERROR_NOT_GT6_USER");
			break;
			
			// アクティビティを利用したサインインのエラー内容
		case 6:
			message = Localization.Get ("ERROR_CHAT_RESTRICTED");
			break;
		case 8:
			message = Localization.Get ("ERROR_CONTENT_RESTRICTED");
			break;
		case 9:
			message = Localization.Get ("YOUR_ACCOUNT_IS_BANNED");
			break;
		case 10:
			message = Localization.Get ("YOUR_ACCOUNT_IS_SUSPENDED");
			break;
			
			// サーバメンテナンスエラー内容
		case 593:
		case 599:
			message = Localization.Get ("ERROR_MAINTENANCE");
			break;
			
		default :
			break;
		}

		//エラー
		StaticObj.m_dialogManager.OpenOrReplace
		(
			DialogManager.DialogMode.OK,
			Localization.Get("ERROR"),
			message,
			null
		);
	}

	/// <summary>
	/// Empty before the first successful sign-in and after Signout.
	/// </summary>
	public string GetOnlineID() {
		return m_onlinID;
	}
}
