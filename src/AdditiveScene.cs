/*
 * Represents one scene loaded additively and the named root objects inside it, which are shown or
 * hidden as a group. Names are registered with AddUIRoot, then Load starts the asynchronous load
 * and sets the loading flag. The caller must call LoadingDone after the returned AsyncOperation
 * finishes, because only then are the names resolved to objects and the scene treated as loaded.
 * Active and Deactive do nothing until that has happened.
 */
using UnityEngine;
using System.Collections.Generic;

public class AdditiveScene
{
	public class Root
	{
		public GameObject		    m_obj;
	}

    private bool				    m_loaded=false;
	private bool				    m_loading=false;
	private bool				    m_activated=false;
	private string				    m_sceneName=string.Empty;
	/// <summary>
	/// Keys are object names later passed to GameObject.Find. Values stay with a null object until
	/// LoadingDone finds a match.
	/// </summary>
	private Dictionary<string, Root> m_rootList=new Dictionary<string, Root>();		// ルート名、パレットなど

	public AdditiveScene(string sceneName)
	{
		m_sceneName=sceneName;
	}
	
	public bool isLoaded
	{
		get { return m_loaded; }
	}
	
	public bool isLoading
	{
		get { return m_loading; }
	}

	public bool isActivated
	{
		get { return m_activated; }
	}
	
	public void AddUIRoot(string rootName)
	{
		Root root = new Root();
		root.m_obj=null;
		m_rootList[rootName]=root;
	}
	
	/// <summary>
	/// Returns null both while a load is in progress and after loading, so callers must null-check
	/// before waiting on the result.
	/// </summary>
	public AsyncOperation Load()
	{
		//ロードが多重に呼ばれた場合は読み込まずそのまま返す
		if(m_loading)
		{
			Debug.Log(m_sceneName + " 多重ロードしようとした");
			return null;
		}
	
		//ロード済みの場合は読み込まずそのまま返す
		if(m_loaded)
		{
			Debug.Log(m_sceneName + " ロード済み");
			return null;
		}
		
		//読み込み開始
		AsyncOperation ao = Application.LoadLevelAdditiveAsync(m_sceneName);
		Debug.Log(m_sceneName + " ロード開始");

		//ローディング中(Bootの進捗に使われる)
		m_loading=true;
		return ao;
	}

	/// <summary>
	/// Names that GameObject.Find cannot resolve keep a null object, and Active and Deactive skip
	/// them.
	/// </summary>
	public void LoadingDone()
	{
		//各オブジェクト取得
		foreach(KeyValuePair<string, Root> pair in  m_rootList)
		{
			GameObject obj=GameObject.Find(pair.Key);
			if(obj!=null)
			{
				pair.Value.m_obj=obj;
			}
		}
	
		m_loaded=true;
		m_loading=false;
		Debug.Log(m_sceneName + " ロード終了");
	}
	
	public void Deactive()
	{
		if(! m_loaded)
		{
			return;
		}
	
		//無効化
		foreach(KeyValuePair<string, Root> pair in  m_rootList)
		{
			if(pair.Value.m_obj!=null)
			{
				pair.Value.m_obj.SetActive(false);
			}
		}

		//アクティベート解除
		m_activated=false;
	}
	
	public void Active()
	{
		if(! m_loaded)
		{
			return;
		}
	
		//有効化
		foreach(KeyValuePair<string, Root> pair in  m_rootList)
		{
			if(pair.Value.m_obj!=null)
			{
				pair.Value.m_obj.SetActive(true);
			}
		}
		
		//アクティベート
		m_activated=true;
	}
}
