/*
 * Drives the edit screen's background-photo mode, its popup menu, course saving, TED conversion
 * and upload replies. In photo mode, OnPressPhoto gives up to two touches a finger slot each, and
 * OnDragPhoto either pans ࠄ or passes two-finger motion to CalcStatus, which moves, rotates and,
 * unless SetBGScale fixed the scale, resizes it. The popup menu is rebuilt by PopupInitBegin, then
 * AddCell calls, then PopupInitEnd, which places it near the touch stored by UpdateTouchPos. Save
 * writes meta, raw and thumbnail files and removes all three if meta or raw fails. CreateTED
 * builds the TED byte image, which Convert_n_Save writes to disk and UploadTED compresses and
 * queues for upload.
 */
using System;
using System.IO;
using System.Collections;
using UnityEngine;
using Lorvaren;

/// <summary>
/// Edit画面のメインコントローラークラス
/// </summary>
public partial class EditMain : MonoBehaviour
{
	// Photo screen: the measure kept while the photo's own one is shown, the description object,
	// whether the scale is fixed, the placement ApplyPhotoInfo puts back, and both fingers' last and
	// current positions with their first-drag flags.
	GameObject hg;
	UIWidget hh;
	UILabel ࢇ;
	GameObject ࡇ;
	bool ࢌ;
	Vector3 hk;
	Vector3 ࡉ;
	Vector3 hl;
	Vector2 ࡋ;
	Vector2 ࡽ;
	Vector2 hm;
	Vector2 ࢷ;
	bool ࠐ;
	bool ࡑ;
	// Popup menu: its object, widget, cell container, cell prefab, cancel hit area and sprite, and
	// the number of cells.
	GameObject hn;
	UIWidget ho;
	GameObject ࠑ;
	GameObject hp;
	GameObject hq;
	UISprite ࠁ;
	int ࢹ;

	/// <summary>
	/// 形状タイプ
	/// </summary>
	public enum FORM_TYPE
	{
		FORM_STRAIGHT = 0,		//直線
		FORM_ARC_1ST,			//円弧の入口
		FORM_ARC_2ND,			//円弧の出口
		FORM_NEARLY_STRAIGHT,	//円弧だが直線に近い(どちらかといえば直線に分類する)
	}

	/// <summary>
	/// 制御点のタイプ
	/// </summary>
	public enum CONTROL_POINT_TYPE
	{
		CONTROL_POINT_STRAIGHT = 0,	//直線
		CONTROL_POINT_CURVE,		//曲線
	}

	/// <summary>
	/// 保存するデータのタイプ
	/// </summary>
	public enum SAVEDATA_TYPE
	{
		/// <summary>
		/// Values 1 to 3 have no member, so SAVEDATA_COUNT is the highest value plus one rather
		/// than the number of members.
		/// </summary>
		SAVEDATA_CP = 0,			//制御点の情報（制御点数は固定のためタイプがないが一応代入しておく）
		SAVEDATA_BANK = 4,			//バンク角情報
		SAVEDATA_HEIGHT = 5,		//標高情報
		SAVEDATA_CHECKPOINT = 6,	//チェックポイント情報
		SAVEDATA_ROAD = 7,			//道幅情報
		SAVEDATA_DECORATION = 8,	//装飾情報
		SAVEDATA_RESERVED_1 = 9,	//リザーブ
		SAVEDATA_COUNT = 10			//情報の総数
	}

	/// <summary>
	/// 背景写真の拡大率を設定する
	/// </summary>
	public void SetBGScale( double xa )
	{
		// If either object is missing, it returns without changes and the scale stays unfixed. The
		// result is divided by goPhotoBase's x scale so it holds in the parent's space; for
		// example xa = 2, ViewSize = 360 and a parent scale of 1 give 1 / 2 * 720 / 360 / 1 = 1.0.
		if( ࠄ == null || goPhotoBase == null )
		{
			return;
		}
		float scale = (float)( 1.0 / xa * 720.0 / MapVector2.ViewSize / goPhotoBase.transform.localScale.x );
		ࠄ.transform.localScale = new Vector3( scale, scale, 1.0f );
		UITexture texture = ࠄ.transform.FindChild( "Photo" ).GetComponent<UITexture>() as UITexture;
		texture.alpha = 1.0f;
		// Once this is set, CalcStatus stops resizing on a pinch and ActivePhoto shows the
		// image-position title instead of the photo title.
		ࢌ = true;
	}

	/// <summary>
	/// キャンセルボタンがクリックされた
	/// </summary>
	public void PhotoCancel()
	{
		hj = false;
		// With the name cleared, Save no longer writes a photo placement.
		strPhotoName = string.Empty;
		goPanel.SetActive( false );
		MoveHeight( true );
		//写真の破棄
		UITexture texture = ࠄ.transform.FindChild( "Photo" ).GetComponent<UITexture>() as UITexture;
		if( texture.mainTexture != null )
		{
			// The true argument lets DestroyImmediate destroy the texture even when it is an
			// asset; the unload and collection that follow release its memory.
			UnityEngine.Object.DestroyImmediate( texture.mainTexture, true );
			texture.mainTexture = null;
		}
		Resources.UnloadUnusedAssets();
		GC.Collect();

		PhotoExit();
	}

	/// <summary>
	/// OKボタンがクリックされた
	/// </summary>
	public void PhotoOK()
	{
		if( (bool)LayoutScript )
		{
			// Unlike cancel, OK leaves strPhotoName set, so the next Save keeps the placement.
			LayoutScript.EditLayoutButton.SetText( Localization.Get( "HEADMENU_PHOTO_ON" ) );
		}
		PhotoExit();
	}

	/// <summary>
	/// 終了
	/// </summary>
	public void PhotoExit()
	{
		//HomeStraightCreateScreenだった場合は、オブジェクとを消したりアクティブにしたりしない。
		if( StaticObj.m_prevScene != AdditiveSceneType.HOME_STRAIGHT_CREATE && (bool)m_getHeightMap )
		{
			m_getHeightMap.SetActive( true );
		}
		// PhotoOK and PhotoCancel both leave through here, back to the scene recorded in
		// m_prevScene.
		ChangeScene( StaticObj.m_prevScene );
	}

	private void ActivePhoto()
	{
		// The editor's measure widget and label are kept in hh and ࢇ while the photo screen's own
		// ones are in use. DeactivePhoto reads them back, so it must not run before this.
		hh = m_measureWidget;
		ࢇ = m_measureLabel;

		m_measureWidget = GameObject.Find( "/UI Root Photo/Measure" ).GetComponent<UIWidget>();
		m_measureLabel = GameObject.Find( "UI Root Photo/Measure/Label" ).GetComponent<UILabel>();
		// m_measureStartPos follows whichever widget is current; DeactivePhoto resets it the same
		// way.
		m_measureStartPos = m_measureWidget.transform.localPosition;

		//拡大の方法に関する記述オブジェクトを消しておく
		if( ࡇ )
		{
			ࡇ.SetActive( false );
		}

		UILabel title = GameObject.Find( "/UI Root Photo/Top/Label" ).GetComponent<UILabel>();
		UILabel message = GameObject.Find( "/UI Root Photo/Bottom/Label" ).GetComponent<UILabel>();
		// With the scale fixed by SetBGScale, the position title and description are shown.
		if( ࢌ )
		{
			title.text = Localization.Get( "IMAGE_POSITION" );
			message.text = Localization.Get( "IMAGE_POSITION_DESCRIPTION" );
		}
		else
		{
            title.text = Localization.Get("PHOTO_TITLE");
            message.text = Localization.Get("PHOTO_MESSAGE");
		}
		StaticObj.m_bEnablePhotoScene = true;
	}

	private void DeactivePhoto()
	{
		m_measureWidget = hh;
		m_measureLabel = ࢇ;
		m_measureStartPos = hh.transform.localPosition;

		//拡大の方法に関する記述オブジェクトをアクティブにしておく
		if( ࡇ && StaticObj.m_prevScene != AdditiveSceneType.HOME_STRAIGHT_CREATE )
		{
			ࡇ.SetActive( true );
		}

		hg = null;
		StaticObj.m_bEnablePhotoScene = false;
	}

	private void UpdatePhoto()
	{
		// A negative value stops the count; otherwise the value grows by the elapsed seconds on
		// each call.
		if( m_guidelinesAlphaValue >= 0.0f )
		{
			m_guidelinesAlphaValue += Time.deltaTime;
		}
	}

	private void OnPressPhoto( bool isDown )
	{
		if( isDown )
		{
			// -1000 marks a free finger slot. The first touch takes slot X and a second takes slot
			// Z; any further touch while both are held is ignored.
			if( m_itemCursorBeforeX == -1000 )
			{
				m_itemCursorBeforeX = UICamera.currentTouchID;
				Vector2 devicePos = UICamera.currentTouch.pos;
				MapVector2 mapPos = new MapVector2();
				mapPos.SetDevicePos( devicePos.x, devicePos.y );
				// Last and current positions start equal and the first-drag flag is cleared, so
				// the first drag cannot jump from a stale position.
				ࡋ.Set( (float)mapPos.RootX, (float)mapPos.RootY );
				ࡽ.Set( (float)mapPos.RootX, (float)mapPos.RootY );
				ࠐ = false;
			}
			else if( m_itemCursorBeforeZ == -1000 )
			{
				m_itemCursorBeforeZ = UICamera.currentTouchID;
				Vector2 devicePos = UICamera.currentTouch.pos;
				MapVector2 mapPos = new MapVector2();
				mapPos.SetDevicePos( devicePos.x, devicePos.y );
				hm.Set( (float)mapPos.RootX, (float)mapPos.RootY );
				ࢷ.Set( (float)mapPos.RootX, (float)mapPos.RootY );
				ࡑ = false;
			}
		}
		else
		{
			// A release frees only the slot whose touch ID matches; a release from an ignored
			// third touch changes nothing.
			if( UICamera.currentTouchID == m_itemCursorBeforeX )
			{
				m_itemCursorBeforeX = -1000;
			}
			else if( UICamera.currentTouchID == m_itemCursorBeforeZ )
			{
				m_itemCursorBeforeZ = -1000;
			}
		}
		// Once no finger is held, control returns to the idle mode.
		if( m_itemCursorBeforeX == -1000 && m_itemCursorBeforeZ == -1000 )
		{
			StaticObj.ToNothingMode();
		}
	}


	private void OnDragPhoto( Vector2 delta )
	{
		if( UICamera.currentTouchID == m_itemCursorBeforeX )
		{
			Vector2 devicePos = UICamera.currentTouch.pos;
			MapVector2 mapPos = new MapVector2();
			mapPos.SetDevicePos( devicePos.x, devicePos.y );
			ࡽ.Set( (float)mapPos.RootX, (float)mapPos.RootY );
			// On the first drag after a press, the last position is set to the current one, so
			// that drag gives no movement.
			if( !ࠐ )
			{
				ࠐ = true;
				ࡋ = ࡽ;
			}
			if( m_itemCursorBeforeZ == -1000 )
			{
				// With one finger the image is panned by that finger's own delta divided by the
				// parent's scale. For example, a 30-unit move at parent scale 2 shifts it 15 local
				// units. The incoming delta argument is overwritten.
				Vector3 scale = goPhotoBase.transform.localScale;//参照倍率
				delta = ࡽ - ࡋ;
				Vector3 pos = ࠄ.transform.localPosition;
				pos.x += delta.x / scale.x;
				pos.y += delta.y / scale.y;
				ࠄ.transform.localPosition = pos;
			}
			else
			{
				CalcStatus();
			}
		}
		else if( UICamera.currentTouchID == m_itemCursorBeforeZ )
		{
			Vector2 devicePos = UICamera.currentTouch.pos;
			MapVector2 mapPos = new MapVector2();
			mapPos.SetDevicePos( devicePos.x, devicePos.y );
			ࢷ.Set( (float)mapPos.RootX, (float)mapPos.RootY );
			if( !ࡑ )
			{
				ࡑ = true;
				hm = ࢷ;
			}
			// The second finger always goes through CalcStatus, which reads both fingers' stored
			// positions.
			CalcStatus();
		}

		// Last positions catch up with current ones after every event, so each call works on the
		// motion since the previous event, not since the press.
		ࡋ = ࡽ;
		hm = ࢷ;
	}

	private void CalcStatus()
	{
		//各種パラメータ取出し
		Vector3 scale = goPhotoBase.transform.localScale;//参照倍率
		Vector2 pos1 = ( ࡋ + hm ) / 2.0f; //写真の画面の中心座標（1つ目は指の相対位置を取得するため減算された状態
		Vector2 pos2 = ( ࡽ + ࢷ ) / 2.0f; //写真の画面の中心座標（2つ目は指の相対位置を取得するため減算された状態)
		Vector2 mvPos = pos2 - pos1;	//前の座標から移動しているベクトル

		//移動
		hk = ࠄ.transform.localPosition;
		// Translation is the movement of the fingers' midpoint; a midpoint going from (0,0) to
		// (10,4) at parent scale 1 moves the image by (10,4).
		hk.x += mvPos.x / scale.x;
		hk.y += mvPos.y / scale.y;
		ࠄ.transform.localPosition = hk;
		//回転
		Vector3 x_Axis = new Vector3( 1.0f, 0.0f, 0.0f );//X軸
		ࡉ = ࠄ.transform.localEulerAngles;
		Vector3 tmpVect;
		tmpVect = (Vector3)( ࢷ - ࡽ );//vecA
		Vector3 tmpVect2;
		tmpVect2 = (Vector3)( hm - ࡋ );//vecB
		double dAngleS;
		// Each angle is that of a finger-to-finger vector against the X axis. It comes from acos
		// of the vector's normalised dot with that axis and is made negative when y is negative,
		// giving a signed angle. dAngleS uses the current positions and dAngleE the previous ones.
		dAngleS = Math.Acos( (double)( Vector3.Dot( tmpVect, x_Axis ) / tmpVect.magnitude ) );
		if( tmpVect.y < 0.0f )
		{
			dAngleS *= -1.0f;
		}
		double dAngleE;
		dAngleE = Math.Acos( (double)( Vector3.Dot( tmpVect2, x_Axis ) / tmpVect2.magnitude ) );
		if( tmpVect2.y < 0.0f )
		{
			dAngleE *= -1.0f;
		}
		// Subtracting (previous − current) in degrees adds the turn made since the last event. For
		// example, a vector going from (1,0) to (0,1) gives dAngleE 0 and dAngleS π/2, so z grows
		// by 90.
		ࡉ.z -= (float)( 360.0f * ( dAngleE - dAngleS ) / ( 2 * Math.PI ) );
		ࠄ.transform.localEulerAngles = ࡉ;

		// With the scale fixed, a pinch only moves and rotates.
		if( ࢌ )
		{
			return;
		}

		//拡縮
		hl = ࠄ.transform.localScale;
		float length1 = tmpVect.magnitude;
		float length2 = tmpVect2.magnitude;
		// Scale changes by the growth of the finger gap, divided by 500 and by the parent's scale.
		// For example, fingers going from 200 to 250 apart at parent scale 1 add 0.1 to both axes;
		// closing the gap shrinks the image the same way.
		float changeLength = length1 - length2;
		hl.x += changeLength / 500.0f / scale.x;
		hl.y += changeLength / 500.0f / scale.y;
		ࠄ.transform.localScale = hl;
	}

	public void ApplyPhotoInfo()
	{
		// This restores the values stored by the last gesture or loaded with the course.
		ࠄ.transform.localPosition = hk;
		ࠄ.transform.localEulerAngles = ࡉ;
		ࠄ.transform.localScale = hl;
	}

	private void StartPopupMenu()
	{
		//本体位置取得
		hn = GameObject.Find( "UI Root TrackEditor/PopupMenuPanel/PopupMenu" );
		if( (bool)hn )
		{
			ho = hn.GetComponent( "UIWidget" ) as UIWidget;
		}

		//コンテナ取得
		ࠑ = GameObject.Find( "UI Root TrackEditor/PopupMenuPanel/PopupMenu/Container" );

		//項目取得
		hp = Resources.Load( "Prefabs/Cell", typeof( GameObject ) ) as GameObject;

		hq = GameObject.Find( "UI Root TrackEditor/PopupMenuPanel/PopupMenu/HitCancel/Sprite" );
		if( (bool)hq )
		{
			ࠁ = hq.GetComponent( "UIWidget" ) as UISprite;
			if( (bool)ࠁ )
			{
				ࠁ.depth = 10010;
			}
		}

		if( (bool)ࠑ )
		{
			while( ࠑ.transform.childCount > 0 )
			{
				DestroyImmediate( ࠑ.transform.GetChild( 0 ).gameObject );
			}
		}

		hn.SetActive( false );
	}
	public void AddCell( SprCell.CallBack callback, string text )
	{
		// Each cell is created under the container from the Cell prefab. ࢹ supplies its name and
		// the index passed to Init and is then advanced, so cells added after PopupInitBegin are
		// numbered 0, 1, 2 in call order.
		GameObject addObj = NGUITools.AddChild( ࠑ, hp );
		if( (bool)addObj )
		{
			addObj.name = ࢹ.ToString();
			SprCell cell = addObj.GetComponent( "SprCell" ) as SprCell;
			if( (bool)cell )
			{
				cell.Init( ࢹ++, callback, text );
			}
		}
	}

    public void PopupInitBegin()
	{
        // DestroyImmediate removes each child at once, so childCount falls and the loop ends; a
        // deferred Destroy would leave childCount unchanged inside the loop.
        while (ࠑ.transform.childCount > 0)
        {
            DestroyImmediate(ࠑ.transform.GetChild(0).gameObject);
        }
        // This must run before the AddCell calls, so indices restart at 0 and PopupInitEnd sizes
        // the menu by the new count.
        ࢹ = 0;
    }

    public void PopupInitEnd(SprCell.CallBack cellCallBack)
	{
		m_sprCellCallBack = cellCallBack;
		double space = 0.01;
		// Width is a fixed 0.3 plus 0.01 of spacing on each side. Height is 0.065 per cell plus
		// one unit per gap between cells, so 4 cells give GetSpriteRectSize(0.26) + 3.
		double width = MapVector2.GetSpriteRectSize( 0.3 + space * 2 );
		double height = MapVector2.GetSpriteRectSize( 0.065 * ࢹ );
		height += ࢹ - 1;
		ho.SetRect( 0, 0, (float)width, (float)height );
		// The bounds treat the position as the menu's top-left corner. x stays between the left
		// screen edge and the right edge minus the width; y stays between the bottom edge plus the
		// height and a fixed top limit.
		double minX = -( MapVector2.DeviceAspect * MapVector2.GetSpriteLocalPosition( 0.5 ) );
		double maxX = MapVector2.DeviceAspect * MapVector2.GetSpriteLocalPosition( 0.5 ) - width;
		double minY = -MapVector2.GetSpriteLocalPosition( 0.5 ) + height;
		double maxY = MapVector2.GetSpriteLocalPosition( 0.3958333333333333 );
		// The menu opens to the left of and above the touch saved by UpdateTouchPos, then is
		// clamped inside those bounds.
		double xPos = m_guideLineSenterPos.RootX - width;
		double yPos = m_guideLineSenterPos.RootY + height;
		if( xPos < minX )
		{
			xPos = minX;
		}
		else if( xPos > maxX )
		{
			xPos = maxX;
		}
		if( yPos < minY )
		{
			yPos = minY;
		}
		else if( yPos > maxY )
		{
			yPos = maxY;
		}
		hn.transform.localPosition = new Vector3( (float)xPos, (float)yPos, 0.0f );//ローカル座標

		hn.SetActive( true );
	}

	public void PopupMenuSetActive( bool isActive )
	{
		hn.SetActive( isActive );
	}

	public void UpdateTouchPos()
	{
		// Call this before PopupInitEnd, which places the menu from this position.
		m_guideLineSenterPos.SetDevicePos( UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y );
	}

	private delegate float CalcDistance( Vector2 p );

	public bool Save()
	{

		// A course with no ID gets a timestamp ID, and that ID names all three files.
		String id = StaticObj.m_saveDataManager.GetCurrentUniqueID();
		if( id == String.Empty )
		{
			id = DateTime.Now.ToString( "yyyy_MMdd_HHmmss" );
		}
		FileStream fsMeta = null;
		FileStream fsRaw = null;
		FileStream fsThumb = null;
		bool isMetaSuccessed = false;
		bool isRawSuccessed = false;
		string metaPath = Application.persistentDataPath + "/" + id + EXTENSION_META;
		string rawPath = Application.persistentDataPath + "/" + id + EXTENSION_RAW;
		string thumbPath = Application.persistentDataPath + "/" + id + EXTENSION_THUMB;
		NGUIDebug.Clear();
		NGUIDebug.Log( "Save to " + Application.persistentDataPath + "/" + id );
		try
		{
			//メタデータ作成
			MetaData meta = StaticObj.m_saveDataManager.GetCurrentMetaData();
			if( meta == null )
			{
				meta = new MetaData( id, StaticObj.m_sceneryIndex );
			}
			fsMeta = new FileStream( metaPath, FileMode.Create, FileAccess.Write );
			meta.SetInfo( ref StaticObj.m_inputPath );
			isMetaSuccessed = meta.Save( ref fsMeta );

			//ローデータ作成
			if( isMetaSuccessed )
			{
				RawData raw = new RawData( id );
				fsRaw = new FileStream( rawPath, FileMode.Create, FileAccess.Write );
				// The photo placement is saved only when a photo name is set. It is read back from
				// the transform, so a one-finger move is kept as well as a two-finger gesture.
				if( strPhotoName != string.Empty )
				{
					raw.savedPhotoComment = strPhotoName;
					raw.savedCameraPos = ࠄ.transform.localPosition;
					raw.savedCameraLookAt = ࠄ.transform.localEulerAngles;
					raw.savedCameraUp = ࠄ.transform.localScale;
				}
				isRawSuccessed = raw.Save( ref fsRaw, false );
			}
			// The thumbnail is written even if meta or raw failed; in that case the cleanup below
			// removes it with the others.
			fsThumb = new FileStream( thumbPath, FileMode.Create, FileAccess.Write );
			byte[] thumData = StaticObj.m_inputPath.GetThumbnail().EncodeToPNG();
			fsThumb.Write( thumData, 0, thumData.Length );

			//save dataの更新
            StaticObj.m_saveDataManager.Refresh();
			StaticObj.m_saveDataManager.Select( id );
			// Clearing this flag stops ApplicationPause from saving again until there are new
			// changes.
			StaticObj.m_needSave = false;
		}
		catch( Exception e )
		{
			// An exception from any of the three writes counts as failure of the whole save.
			isMetaSuccessed = false;
			isRawSuccessed = false;
			NGUIDebug.Log( "Save Error: " + e.Message );
		}
		finally
		{
			// Streams are closed before the cleanup so the files are no longer held open when they
			// are deleted.
			if( fsMeta != null )
			{
				fsMeta.Close();
			}
			if( fsRaw != null )
			{
				fsRaw.Close();
			}
			if( fsThumb != null )
			{
				fsThumb.Close();
			}

			if( isMetaSuccessed && isRawSuccessed )
			{
				;
			}
			else
			{
				// On failure all three files are deleted. The read-only flag is cleared first
				// because FileInfo.Delete throws on read-only files.
				FileInfo fiMeta = new FileInfo( metaPath );
				if( fiMeta.Exists )
				{
					fiMeta.Attributes = fiMeta.Attributes & ~FileAttributes.ReadOnly;
					fiMeta.Delete();
				}
				FileInfo fiRaw = new FileInfo( rawPath );
				if( fiRaw.Exists )
				{
					fiRaw.Attributes = fiRaw.Attributes & ~FileAttributes.ReadOnly;
					fiRaw.Delete();
				}
				FileInfo fiThumb = new FileInfo( thumbPath );
				if( fiThumb.Exists )
				{
					fiThumb.Attributes = fiThumb.Attributes & ~FileAttributes.ReadOnly;
					fiThumb.Delete();
				}
			}
		}

		// A thumbnail problem shows up only through an exception; a true result needs both meta
		// and raw to succeed.
		return isMetaSuccessed && isRawSuccessed;
	}

	private uint SaveCP( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		// Each Save* wrapper passes the shared stream and writer to m_inputPath, which writes one
		// section at the current position. The returned size goes into CreateTED's header table.
		return StaticObj.m_inputPath.SaveCP( ref fs, ref ebw );
	}

	private uint SaveBank( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		return StaticObj.m_inputPath.SaveBank( ref fs, ref ebw );
	}

	private uint SaveHeight( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		return StaticObj.m_inputPath.SaveHeight( ref fs, ref ebw );
	}

	private uint SaveCheckPoint( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		return StaticObj.m_inputPath.SaveCheckPoint( ref fs, ref ebw );
	}

	public uint SaveRoad( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		return StaticObj.m_inputPath.SaveRoad( ref fs, ref ebw );
	}

	public uint SaveDecoration( ref MemoryStream fs, ref EndianBinWriter ebw )
	{
		return StaticObj.m_inputPath.SaveDecoration( ref fs, ref ebw );
	}

	private void SigninSuccess()
	{
		// A successful sign-in goes straight on to conversion and upload.
		UploadTED();
	}

	private void SigninFailed()
	{
		StaticObj.m_dialogManager.SetMode( DialogManager.DialogMode.OK );
		StaticObj.m_dialogManager.SetMessage( StaticText.SIGNIN_FAILED );
	}

	private void SigninTimeout()
	{
		StaticObj.m_dialogManager.SetMode( DialogManager.DialogMode.OK );
		StaticObj.m_dialogManager.SetMessage( StaticText.SIGNIN_TIMEOUT );
	}

	private void UploadSuccess()
	{
		StaticObj.m_dialogManager.SetMode( DialogManager.DialogMode.OK );
		StaticObj.m_dialogManager.SetMessage( StaticText.UPLOAD_SUCCESS );
		StaticObj.m_saveDataManager.SetUploaded();
	}

	private void UploadFailed( string result_string )
	{
		int result = 0;
		int auth_error = 0;
		Hashtable result_hash = null;
		// A null or empty reply leaves both codes at 0, so the generic upload-failed text is
		// shown.
		if( !string.IsNullOrEmpty( result_string ) )
		{
			result_hash = NGUIJson.jsonDecode( result_string ) as Hashtable ?? new Hashtable();
			// The result and auth_error fields are optional (a reply that is not a JSON object has
			// neither), and a missing field stays 0.
			// TOO_MANY_TRACKS takes priority over any auth error.
			if( result_hash.ContainsKey( "result" ) )
			{
				result = Convert.ToInt32( result_hash[ "result" ] );
			}
			if( result_hash.ContainsKey( "auth_error" ) )
			{
				auth_error = Convert.ToInt32( result_hash[ "auth_error" ] );
			}
		}

		StaticObj.m_dialogManager.SetMode( DialogManager.DialogMode.OK );

		if( result == (int)AsyncTED.API_RESULT.TOO_MANY_TRACKS )
		{
			StaticObj.m_dialogManager.SetMessage( Localization.Get( "ERROR_TOO_MANY_TRACKS" ) );
		}
		else
		{
			string message = StaticText.UPLOAD_FAILED;
			// Unknown auth codes keep the generic text; the two maintenance codes share one
			// message.
			switch( auth_error )
			{
			case (int)AsyncAuthenticator.AUTH_ERROR.NOT_SIGNED_IN:
				message = Localization.Get( "ERROR_NOT_SIGNED_IN" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.NOT_GT6_USER:
				message = Localization.Get( "ERROR_NOT_GT6_USER" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.CHAT_RESTRICTED:
				message = Localization.Get( "ERROR_CHAT_RESTRICTED" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.CONTENT_RESTRICTED:
				message = Localization.Get( "ERROR_CONTENT_RESTRICTED" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.ACCOUNT_BANNED:
				message = Localization.Get( "YOUR_ACCOUNT_IS_BANNED" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.ACCOUNT_SUSPENDED:
				message = Localization.Get( "YOUR_ACCOUNT_IS_SUSPENDED" );
				break;
			case (int)AsyncAuthenticator.AUTH_ERROR.MAINTENANCE_UPDATE:
			case (int)AsyncAuthenticator.AUTH_ERROR.MAINTENANCE:
				message = Localization.Get( "ERROR_MAINTENANCE" );
				break;
			default:
				break;
			}
			StaticObj.m_dialogManager.SetMessage( message );
		}
	}

	private void UploadTimeout()
	{
		StaticObj.m_dialogManager.SetMode( DialogManager.DialogMode.OK );
		StaticObj.m_dialogManager.SetMessage( StaticText.UPLOAD_TIMEOUT );
	}
	private void UploadTED()
	{
		// TED変換の実行
		CreateTED();
		//圧縮
		if(bytesImage!=null)bytesImage = ps2zip.deflate( bytesImage );
		// A null image, whether from CreateTED or from the deflate step, opens an error dialog;
		// closing it returns to the previous scene.
		if( bytesImage == null )
		{
			string caption = Localization.Get("FORWARD");
			Console.WriteLine( "CreateTED failed." );
			StaticObj.m_dialogManager.OpenOrReplace( DialogManager.DialogMode.OK, caption, StaticText.TED_FAILED, DialogCloseCallback );
			return;
		}
		// bytesImage is kept for the queued UPLOAD_EXEC step, not cleared as Convert_n_Save does.
		m_uploadStateQueue.Enqueue( UploadState.UPLOAD_EXEC );
	}
	private void DialogCloseCallback(bool isOK)
	{
		ChangeScene( StaticObj.m_prevScene );
	}

	public void CreateTED()
	{
		bytesImage = null;
		if( StaticObj.m_inputPath.m_numSegment <= 0 )
		{
			return;
		}

		CalcLayout();

		// Checkpoints are created here, before SaveCheckPoint writes their section further down.
		StaticObj.m_inputPath.CreateCheckPoint();
		DateTime tedConvertDateTime = DateTime.Now;
		////////
		// TEDヘッダ
		////////
		string tedID = "GT6TED";
		UInt32 tedVersion = 104;
		int headerSeekPos = 76;
		int dataTopSeekPos = 80;
		string encodingName = "utf-8";

		MemoryStream MS = new MemoryStream();
		EndianBinWriter MSWriter = new EndianBinWriter( MS );
		// The header is written field by field from offset 0. Later steps seek back to patch fixed
		// offsets, so the field sizes must stay as they are.
		MSWriter.BaseStream.Seek( 0, System.IO.SeekOrigin.Begin );
		byte[] tedbyte = System.Text.Encoding.GetEncoding( encodingName ).GetBytes( tedID );
		MSWriter.Write( tedbyte, 0, tedbyte.Length );	// 'GT6TED'
		MSWriter.Write( (UInt16)0 );					// 未定義領域
		MSWriter.Write( tedVersion );					// 0x00000068(104)，正式版
		MSWriter.Write( (UInt32)StaticObj.m_sceneryIndex );		// sceneryID

		MSWriter.Write( (float)StaticObj.m_mapWidth );
		MSWriter.Write( (float)StaticObj.m_TrackWidth_A );
		MSWriter.Write( (float)StaticObj.m_TrackWidth_B );
		MSWriter.Write( (float)0 );				// trackColor

		PDIDATETIME32 createTime = new PDIDATETIME32();
		createTime.SetDateTime( tedConvertDateTime );
		MSWriter.Write( createTime.GetRawData() );				// データ出力日時

		UInt32 isHomeStraight = (UInt32)( StaticObj.m_isLoop ? 1 : 0 );
		MSWriter.Write( isHomeStraight );				// 1:HomeStraight, 0:ONE WAY
		MSWriter.Write( (int)0 );						// 静的物体数
		MSWriter.Write( (int)0 );						// ブレードライン数(バナーフラッグ数)

		// CourseLength!!!
		double courseLength = StaticObj.m_inputPath.CourseTotalLength;
		if( StaticObj.m_isLoop )
		{
			if( courseLength < StaticObj.m_homeStraightLength )
			{
				courseLength = StaticObj.m_homeStraightLength;
			}
		}
		else
		{
			if( courseLength < StaticObj.m_oneWayStartLength )
			{
				courseLength = StaticObj.m_oneWayStartLength;
			}
		}
		MSWriter.Write( (float)courseLength );

		MSWriter.Write( (float)( StaticObj.m_inputPath.Width - StaticObj.m_inputPath.PassingWidth ) );	// 道路横幅
		MSWriter.Write( StaticObj.m_inputPath.Cost );		// 道路提供費用
		MSWriter.Write( (float)0 );				// AGI用のアレ

		// ダミーコースを含まないコースの実長さ
		double pos_without_checkpoint = StaticObj.m_inputPath.GetVposIncludeHeight();
		// For a one-way course the dummy section's position is subtracted, so real length, goal
		// and start are all measured from the dummy's end; a loop uses 0.
		double pos_offset = 0.0f;
		if( StaticObj.m_isLoop == false )
		{
			pos_offset = StaticObj.m_inputPath.GetVposIncludeHeight( StaticObj.m_oneWayDummyLength );
		}
		pos_without_checkpoint -= pos_offset;
		// Seeking back overwrites a header slot written earlier. The body later seeks to its own
		// start, so these jumps do not disturb it.
		MS.Seek( 28, System.IO.SeekOrigin.Begin );
		MSWriter.Write( (float)pos_without_checkpoint );	// コースの実長さ
		Debug.Log( "コース長:" + pos_without_checkpoint );

		// ゴールライン
		double goalPos = 0.0f;
		if( StaticObj.m_isLoop == false )
		{
			goalPos = StaticObj.m_inputPath.GetVposIncludeHeight( StaticObj.m_oneWayGoalPos );
			goalPos -= pos_offset;
			// The goal is written only for one-way courses; a loop leaves that slot as the
			// sequential writes left it.
			MS.Seek( 60, System.IO.SeekOrigin.Begin );
			MSWriter.Write( (float)goalPos );
		}
		Debug.Log( "goal:" + goalPos );

		// スターティンググリッド
		double startPos = StaticObj.m_inputPath.GetVposIncludeHeight( StaticObj.m_startPos );
		startPos -= pos_offset;
		MS.Seek( 64, System.IO.SeekOrigin.Begin );
		MSWriter.Write( (float)startPos );
		Debug.Log( "start:" + startPos );

		// チェックポイント位置
		float checkPoint = 0.0f;

		////////
		// データ本体
		////////
		MS.Seek( headerSeekPos + dataTopSeekPos, System.IO.SeekOrigin.Begin );

		// 各データの先頭位置とサイズ
		// 制御点情報
		uint tedSeekControl = (UInt32)MS.Position;
		// The body starts at offset 76 + 80 = 156, and MemoryStream fills any gap before it with
		// zeros. Each section's start is the stream position before its Save call, and its size is
		// that call's return value.
		uint tedSeekControl_Size = SaveCP( ref MS, ref MSWriter );
		// The three reserved sections are empty. They all share the bank section's start position
		// and have size 0.
		uint tedSeekStaticObject = (UInt32)MS.Position;						// 予約(装飾情報アドレス)
		uint tedSeekStaticObject_Size = 0;
		uint tedSeekWhitleLine = (UInt32)MS.Position;					// 予約(施設情報アドレス)
		uint tedSeekWhitleLine_Size = 0;
		uint tedSeekTerrain = (UInt32)MS.Position;						// 予約(カントリーオーナーズ情報)
		uint tedSeekTerrain_Size = 0;
		uint tedSeekRoadBank = (UInt32)MS.Position;
		uint tedSeekRoadBank_Size = SaveBank( ref MS, ref MSWriter );
		uint tedSeekRoadHeight = (UInt32)MS.Position;
		uint tedSeekRoadHeight_Size = SaveHeight( ref MS, ref MSWriter );
		uint tedSeekRoadCheckpoint = (UInt32)MS.Position;
		uint tedSeekRoadCheckpoint_Size = SaveCheckPoint( ref MS, ref MSWriter );	// チェックポイント

		// With no checkpoints, one is written halfway between start and goal, or between start and
		// the real length for a loop; start 100 and goal 900 give 500. It follows the empty
		// section, so tedSeekRoadCheckpoint still points at it and the road-width section starts
		// after it.
		if( tedSeekRoadCheckpoint_Size == 0 )
		{
		    double endgaolPos = 0.0f;
			if( StaticObj.m_isLoop )
			{
			    endgaolPos = pos_without_checkpoint;
			}
			else
			{
			    endgaolPos = goalPos;
			}
			checkPoint = (float)(startPos + endgaolPos) / 2.0f;//checkPointがない場合に、中間にcheckpointを入れた
			MSWriter.Write( checkPoint );
			tedSeekRoadCheckpoint_Size = 1;
			Debug.Log( "checkPoint:" +checkPoint);
		}

		uint tedSeekRoadWidth = (UInt32)MS.Position;					// Roadwidth
		uint tedSeekRoadWidth_Size = SaveRoad( ref MS, ref MSWriter );
		uint tedSeekSkyJump = (UInt32)MS.Position;
		uint tedSeekSkyJump_Size = SaveDecoration( ref MS, ref MSWriter );

		////////
		//ヘッダの先頭アドレス(これを後で埋める)
		////////
		MS.Seek( headerSeekPos, System.IO.SeekOrigin.Begin );
		// The table at offset 76 is filled last, once every section's start and size is known. It
		// holds nine start/size pairs in section order.
		MSWriter.Write( tedSeekControl );
		MSWriter.Write( tedSeekControl_Size );
		MSWriter.Write( tedSeekStaticObject );
		MSWriter.Write( tedSeekStaticObject_Size );
		MSWriter.Write( tedSeekWhitleLine );
		MSWriter.Write( tedSeekWhitleLine_Size );
		MSWriter.Write( tedSeekTerrain );
		MSWriter.Write( tedSeekTerrain_Size );
		MSWriter.Write( tedSeekRoadBank );
		MSWriter.Write( tedSeekRoadBank_Size );
		MSWriter.Write( tedSeekRoadHeight );
		MSWriter.Write( tedSeekRoadHeight_Size );
		MSWriter.Write( tedSeekRoadCheckpoint );
		MSWriter.Write( tedSeekRoadCheckpoint_Size );
		MSWriter.Write( tedSeekRoadWidth );
		MSWriter.Write( tedSeekRoadWidth_Size );
		MSWriter.Write( tedSeekSkyJump );
		MSWriter.Write( tedSeekSkyJump_Size );

		// bytesImage stays null if there are no sections. Callers treat null as a failed conversion.
		bytesImage = MS.ToArray();
		MS.Close();
	}

	public void Convert_n_Save()
	{
		CreateTED();

		//圧縮
		if(bytesImage!=null)bytesImage = ps2zip.deflate( bytesImage );
		// Unlike UploadTED, a failed conversion here only logs and returns.
		if( bytesImage == null )
		{
			Console.WriteLine( "CreateTED failed." );
			return;
		}

		//出力
		string path = string.Empty;
		string filePath = String.Empty;
		string TED_HEADER_ID = "GT6_";
		string extension = ".ted";
		DateTime tedConvertDateTime = DateTime.Now;
		string dtString = tedConvertDateTime.ToString( "yyyyMMdd_HHmmss" );
		{
			path = CompanionPlugin.Instance.GetDebugTedPath() + "/";
		}
		////////
		// バイナリをファイルに書き込み
		////////
		FileStream fs = null;	// ファイルに書き込むストリーム
		try
		{
			// The file name is GT6_, the scenery index, an underscore, the yyyyMMdd_HHmmss time
			// and .ted. An existing file with that name is deleted first because
			// FileMode.CreateNew throws if the file exists.
			filePath = path + TED_HEADER_ID + StaticObj.m_sceneryIndex + "_" + dtString + extension;	// 保存ファイル名
			NGUIDebug.Log( "Save to " + Path.GetFullPath( filePath ) );
			Debug.Log( "Save to " + Path.GetFullPath( filePath ) );
			if( File.Exists( filePath ) )
			{
				File.Delete( filePath );
			}
			fs = new FileStream( filePath, FileMode.CreateNew, FileAccess.Write );	// 保存ファイル
			if( fs.CanWrite )
			{
				fs.Seek( 0, System.IO.SeekOrigin.Begin );
				EndianBinWriter ebw = new EndianBinWriter( fs );
				ebw.Write( bytesImage, 0, bytesImage.Length );
			}
		}
		catch( Exception e )
		{
			Console.WriteLine( "Exception caught. " + e.Message );
			StaticObj.m_dialogManager.Open( DialogManager.DialogMode.OK, Localization.Get( "ERROR" ), StaticText.TED_FAILED, null );
		}
		finally
		{
			if( fs != null )
			{
				fs.Close();
			}
			// The image is dropped whether or not the write worked.
			bytesImage = null;
		}
	}

	void Start()
	{
		DebugMenuOff();
	}

	/// <summary>
	/// OnEnable.
	/// </summary>
	void OnEnable()
	{
		// Touch handling follows the component's enabled state: it is on while enabled and off
		// while disabled.
		TouchEventOn();
	}

	/// <summary>
	/// OnDisable.
	/// </summary>
	void OnDisable()
	{
		TouchEventOff();
	}

	void OnApplicationPause( bool flag )
	{
		ApplicationPause( flag );
	}

	private void ApplicationPause( bool flag )
	{
		// Only going into pause saves; resuming does nothing. The autosave also needs
		// m_isEndScene2 and unsaved changes and is skipped on the home-straight select and create
		// scenes. Its result is ignored.
		if( flag )
		{
			if( m_isEndScene2 && StaticObj.m_needSave && m_additiveSceneType != AdditiveSceneType.HOME_STRAIGHT_SELECT && m_additiveSceneType != AdditiveSceneType.HOME_STRAIGHT_CREATE )
			{
				Save();
			}
		}
	}

	/// <summary>
	/// These are the values for m_uploadStateQueue; UploadTED enqueues UPLOAD_EXEC.
	/// </summary>
	public enum UploadState
	{
		NOTHING = 0,
		SIGNIN_EXEC,
		UPLOAD_EXEC,
	};
}
