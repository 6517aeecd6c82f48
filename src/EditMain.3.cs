/*
 * Handles the course editor's toolbar actions: leaving for the course list, help panels, undo and
 * redo, switching between layout and decorate scenes, saving and uploading, fitting the view to
 * the drawn path, toggling control points, the zone map and photo view, choosing the line tool,
 * closing the course, and resetting it. Most handlers return early unless m_isEndScene2 and
 * StaticObj.mLoadingData are both true and no map guide is showing, so they do nothing until the
 * scene and data are ready. Shared state sits mostly in StaticObj (input path, modify path, undo
 * history, flags); the handlers change it and then refresh managers and meshes. StartDecorate
 * fills the mesh fields that ButtonFit later rebuilds and ButtonInitCourse empties, so it must run
 * before either of them.
 */
using System.Net.Sockets;
using System;
using System.Security.Cryptography;
using UnityEngine;
using Ionic.Zlib;
using Lorvaren;

public partial class EditMain : MonoBehaviour
{
	// Objects, renderers and meshes of the decorate lines and items, found in StartDecorate.
	GameObject ࢿ, gf, ࢎ, go, ࡤ, gz, ࢁ, ࢪ, hf, ࢆ, ࢨ, gi, gp, ࠨ, gu, gv, ࡗ;
	MeshRenderer ge, ࡅ, gm, ࢍ, gl, ha, hc, hd, ࢃ, gg, ࡊ, gj, gq, gs, ࡔ, gw, gy;
	/// <summary>
	/// All seventeen meshes are taken from MeshFilter.mesh in StartDecorate. ButtonFit rebuilds ࢽ,
	/// ࡏ, ࣆ, gn and ࡄ from the input path, and ButtonInitCourse clears every one of them.
	/// </summary>
	Mesh ࢽ, ࡏ, gn, ࡄ, ࣆ, hb, ࢱ, he, ࢡ, ࣁ, gh, gk, gr, gt, ࠊ, gx, ࢮ;
	GameObject ࠏ;
	GameObject ࠤ;
	/// <summary>
	/// Shown or hidden by ButtonTogglePhoto so that it always matches hj.
	/// </summary>
	GameObject ࠄ;
	/// <summary>
	/// Zone map visibility. ButtonToggleZoneMap flips it and returns it.
	/// </summary>
	bool ed;
	/// <summary>
	/// Whether control points are enabled. It starts true, so ButtonCPOn does nothing until
	/// ButtonCPOff has run once.
	/// </summary>
	bool ey = true;
	/// <summary>
	/// Photo mode state, flipped by ButtonTogglePhoto.
	/// </summary>
	bool hj;
	/// <summary>
	/// True while the straight line tool is active. In this code it is set only by ChangeCurveMode
	/// and ChangeStraightForce.
	/// </summary>
	public bool m_lineToolStraight;

	/// <summary>
	/// Detaches the undo, notice, sign-in and upload callbacks before anything else, so none of
	/// them reach this editor after it is left. It then empties both paths and the undo history,
	/// opens the loading screen and starts loading the course list scene.
	/// </summary>
	void Exit(bool flag)
	{
		StaticObj.m_undoLayout.SetCallBack(null);
		StaticObj.m_noticeMessage.SetCallBack(null);
		StaticObj.m_inputPath.Clear();
		StaticObj.m_modifyPath.Clear();
		StaticObj.m_undoLayout.Clear();
		CompanionPlugin.Instance.SetCallBackSignin(null, null, null);
		CompanionPlugin.Instance.SetCallBackUpload(null, null, null);
		StaticObj.m_loadingManager.Open();
		StaticObj.m_android_backbutton = false;
		StaticObj.SceneLoadStart(SceneType.COURSE_LIST);
	}

	/// <summary>
	/// Layout mode shows both the common and the layout help panels, while decorate mode shows only
	/// the decorate panel. Each branch is skipped when its panel reference fails Unity's bool
	/// check.
	/// </summary>
	public void ButtonHelp()
	{
		if ((m_additiveSceneType == AdditiveSceneType.LAYOUT) &&
			(bool)m_helpLayout)
		{
			m_helpCommon.SetActive(true);
			m_helpLayout.SetActive(true);
		}
		if ((m_additiveSceneType == AdditiveSceneType.DECORATE) &&
			(bool)m_helpDeco)
		{
			m_helpDeco.SetActive(true);
		}
	}

	/// <summary>
	/// Hides the same panels that ButtonHelp shows, under the same conditions.
	/// </summary>
	public void ButtonHelpClose()
	{
		if ((m_additiveSceneType == AdditiveSceneType.LAYOUT) &&
			(bool)m_helpLayout)
		{
			m_helpCommon.SetActive(false);
			m_helpLayout.SetActive(false);
		}
		if ((m_additiveSceneType == AdditiveSceneType.DECORATE) &&
			(bool)m_helpDeco)
		{
			m_helpDeco.SetActive(false);
		}
	}


	public void ButtonUndo()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		StaticObj.m_undoLayout.Undo();
		// In layout mode the modify preview (m_mesh2 and the modify path) is dropped and the add
		// sprite is refreshed. ChangeCurveMode then forces the curve tool, whatever tool was
		// active before the undo.
		if (m_additiveSceneType == AdditiveSceneType.LAYOUT)
		{
			m_mesh2.Clear();
			StaticObj.m_modifyPath.Clear();
			SetAddSprite();
			ChangeCurveMode();
		}
	}

	public void ButtonRedo()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// Redo is followed by the same layout refresh as in ButtonUndo.
		StaticObj.m_undoLayout.Redo();
		if (m_additiveSceneType == AdditiveSceneType.LAYOUT)
		{
			m_mesh2.Clear();
			StaticObj.m_modifyPath.Clear();
			SetAddSprite();
			ChangeCurveMode();
		}
	}


	public void ButtonLayout()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// ChangeModeSprite is called before ChangeScene here, and the item and curb handlers
		// follow the same order.
		ChangeModeSprite(true, false);
		ChangeScene(AdditiveSceneType.LAYOUT);
	}

	public void ButtonItem()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化

		// On the first visit while the bit with value 2 is set, the stored mask drops that bit.
		// Subtracting clears it only because the bit was just checked; for example, mask 3 is
		// stored as 1. StaticObj is then reinitialised and map guide 1 opens.
		if ((StaticObj.INITIAL_EDIT_MASK & 2) > 0)
		{
			PlayerPrefs.SetInt("InitialEdit", StaticObj.INITIAL_EDIT_MASK - 2);
			StaticObj.Initialize();
			StaticObj.SceneLoadDone();
			ActiveMapGuide(1);
		}
		m_selectItemManager.ToItemMode(false);
		ChangeModeSprite(false, false);
		ChangeScene(AdditiveSceneType.DECORATE);
	}

	public void ButtonCurb()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化

		// Same first-visit handling for the bit with value 1, this time opening map guide 2. For
		// example, mask 1 is stored as 0.
		if ((StaticObj.INITIAL_EDIT_MASK & 1) > 0)
		{
			PlayerPrefs.SetInt("InitialEdit", StaticObj.INITIAL_EDIT_MASK - 1);
			StaticObj.Initialize();
			StaticObj.SceneLoadDone();
			ActiveMapGuide(2);
		}
		m_selectItemManager.ToCurbMode();
		ChangeModeSprite(false, false);
		ChangeScene(AdditiveSceneType.DECORATE);
	}

	public void ButtonSave()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化

		if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_SELECT) return;  // 自宅ストレート無視
		if (m_additiveSceneType == AdditiveSceneType.HOME_STRAIGHT_CREATE) return;  // 自宅ストレート無視

		// An open dialog blocks saving, so the success dialog is never stacked on top of another
		// dialog.
		if (StaticObj.m_dialogManager.isActive() == true) return;
		string title = Localization.Get("SAVE");
		string message = Localization.Get("DIALOG_SAVE_SUCCESS");
		if (StaticObj.m_needSave == false)
		{
			// 編集していなければ、[OK]だけのダイアログを出す
			StaticObj.m_dialogManager.Open(DialogManager.DialogMode.OK, title, message, null);
			return;
		}
		// Save runs only when there are edits, and the same success dialog follows either way.
		Save();
		StaticObj.m_dialogManager.Open(DialogManager.DialogMode.OK, title, message, null);
	}

	public void ButtonUpload()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化

		if (StaticObj.m_dialogManager.isActive() == true) return;
		// Uploading needs the course to be a loop or to have the launch flag set.
		if ((StaticObj.m_isLoop == false) && (StaticObj.m_isLaunch == false))
		{
			// 未入力のままでは送信しない
			PutMessage(NoticeMessage.NoticeType.SHORT);
			return;
		}
		if (StaticObj.m_needSave == true)
		{
			// 編集途中なら、保存しておく
			Save();
		}
		// The upload continues only if the user answers yes; the answer goes to
		// ButtonUploadCallback.
		StaticObj.m_dialogManager.Open(DialogManager.DialogMode.YES_NO,
					Localization.Get("COURSE_DETAIL_SEND"),
					Localization.Get("DIALOG_COURSE_FORWARD"),
					ButtonUploadCallback
		);
	}

	/// <summary>
	/// On yes, switches to the message box scene. The scene it came from is stored in
	/// StaticObj.m_prevScene only when ChangeScene reports success, so a refused switch leaves the
	/// old value.
	/// </summary>
	private void ButtonUploadCallback(bool ret)
	{
		if (ret == true)
		{
			AdditiveSceneType prevScene = m_additiveSceneType;
			if (ChangeScene(AdditiveSceneType.MESSAGE_BOX) == true)
			{
				StaticObj.m_prevScene = prevScene;
			}
		}
	}


	public void ButtonFit()
	{
		double minX = Double.PositiveInfinity;
		double maxX = Double.NegativeInfinity;
		double minY = Double.PositiveInfinity;
		double maxY = Double.NegativeInfinity;
		// If any bound is still infinite after GetMinMaxPos, there is no extent to frame and the
		// view stays as it is.
		StaticObj.m_inputPath.GetMinMaxPos(ref minX, ref maxX, ref minY, ref maxY);
		if (minX == Double.PositiveInfinity ||
			maxX == Double.NegativeInfinity ||
			minY == Double.PositiveInfinity ||
			maxY == Double.NegativeInfinity)
		{
			return;
		}
		// Each side is widened by half of DECO_ADDSPR_RANGE, so the box grows by one full range on
		// each axis.
		minX -= (StaticObj.DECO_ADDSPR_RANGE * 0.5);
		maxX += (StaticObj.DECO_ADDSPR_RANGE * 0.5);
		minY -= (StaticObj.DECO_ADDSPR_RANGE * 0.5);
		maxY += (StaticObj.DECO_ADDSPR_RANGE * 0.5);
		double lastAngle;
		double lastX;
		double lastY;
		StaticObj.m_inputPath.GetLastPos(out lastX, out lastY);
		StaticObj.m_inputPath.GetLastAngle(out lastAngle);
		// Two passes are made. The first frames the box; the box is then grown to include the
		// point AddSpriteOffset ahead of the path end along its last angle. The second pass frames
		// the grown box, so the add sprite stays in view.
		for (int i = 0; i < 2; i++)
		{
			double posX = (minX + maxX) * 0.5;
			// The vertical centre is moved down by half of the map length for 0.2.
			double posY = (minY - MapVector2.GetMapLength(0.2) + maxY) * 0.5;
			double tmpSize = StaticObj.m_mapHeight;
			double straightLength = StaticObj.m_homeStraightLength * 2.0;
			double h = (maxY - minY);
			// Width is divided by the aspect and the larger of the two spans is used. It is scaled by
			// 1.8 and then clamped: at most the map height, at least twice the home-straight
			// length. For example, a span of 100 becomes 180.
			double w = (maxX - minX) / MapVector2.DeviceAspect;
			if (h < w) h = w;
			h *= 1.8;
			if (h > tmpSize) h = tmpSize;
			else if (h < straightLength) h = straightLength;
			// initViewSize sets the zoom from h, and AdjustPos then centres the view on the box.
			m_map.initViewSize(h);
			m_map.AdjustPos(posX, posY);

			// p is an offset of length AddSpriteOffset, in map units, pointing along lastAngle.
			// Adding it to the last position gives the point just past the path end.
			Point p = Point.fromPolar(
				MapVector2.GetMapLength(StaticObj.AddSpriteOffset),
				lastAngle);
			double x = lastX + p.x;
			double y = lastY + p.y;
			if (minX > x) minX = x;
			if (maxX < x) maxX = x;
			if (minY > y) minY = y;
			if (maxY < y) maxY = y;
		}
		// Item ライン生成
		if (m_additiveSceneType != AdditiveSceneType.HOME_STRAIGHT_SELECT &&
			m_additiveSceneType != AdditiveSceneType.HOME_STRAIGHT_CREATE &&
			StaticObj.m_inputPath.m_numSegment > 0)
		{
			// Rebuilds the item line meshes (ࢽ, ࡏ, ࣆ) and the curb line meshes (gn, ࡄ) from the
			// path. This is skipped in both home-straight scenes and when the path has no
			// segments.
			StaticObj.m_inputPath.CreateItemLineMesh(ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
			StaticObj.m_inputPath.CreateCurbLineMesh(ref gn, ref ࡄ, TrackColor.color);
		}
		MoveBG(false);
	}


	public void ButtonCPOff()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// The ey check makes repeated presses do nothing, so Disabled and hiding road info run
		// only once per change.
		if (ey == true)
		{
			ey = false;
			m_controlPointManager.Disabled();
			m_roadInfoManager.SetActive(false);
		}
	}

	public void ButtonCPOn()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// Enabled and showing road info likewise run only when the state actually changes.
		if (ey == false)
		{
			ey = true;
			m_controlPointManager.Enabled();
			m_roadInfoManager.SetActive(true);
		}
	}

	public void ButtonFlipCP()
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// m_isFlipCP cycles through 0, 1, 2, 3 and back to 0: incrementing 3 gives 4, and the mask
		// with 3 wraps it to 0. The control point sprites are then rebuilt for the new value.
		StaticObj.m_isFlipCP++;
		StaticObj.m_isFlipCP &= 3; //0～3
		m_controlPointManager.CreateSprite(ref StaticObj.m_inputPath);
	}

	/// <summary>
	/// Returns the zone map visibility. When a guard fails or the zone map object is missing, the
	/// current value of ed is returned unchanged.
	/// </summary>
	public bool ButtonToggleZoneMap()
	{
		if (m_isEndScene2 == false)
		{
			return ed;
		}
		if (StaticObj.mLoadingData == false)
		{
			return ed;
		}
		if (IsMapGuideActive() == true) // マップガイド表示中のボタン無効化
		{
			return ed;
		}
		if (!(bool)m_ZoneMapObject)
		{
			return ed;
		}
		ed = !ed;
		m_ZoneMapObject.SetActive(ed);
		return ed;
	}

	// フォトモードへの変更
	public bool ButtonTogglePhoto()
	{
		// Unlike most handlers, this toggles without the readiness and map guide checks. ࠄ follows
		// hj, and MoveHeight(true) runs after every toggle.
		hj = !hj;

		ࠄ.SetActive(hj);
		MoveHeight(true);

		return hj;
	}

	public void ButtonLayoutTight()
	{
		// The tight flag flips even when LayoutScript is missing; it is applied only when a layout
		// script exists.
		StaticObj.m_isTight = !StaticObj.m_isTight;
		if ((bool)LayoutScript)
		{
			LayoutScript.ApplyTight();
		}
	}

	/// <summary>
	/// Toggles the line tool. A switch to straight can be refused by ChangeStraightMode, which
	/// leaves the curve tool active.
	/// </summary>
	public void ButtonLayoutLineTool()
	{
		if (m_lineToolStraight == true)
		{
			ChangeCurveMode();
		}
		else
		{
			ChangeStraightMode();
		}
	}

	/// <summary>
	/// True while the straight tool is active.
	/// </summary>
	public bool FlagNoCurve
	{
		get { return m_lineToolStraight; }
	}

	/// <summary>
	/// Selects the curve tool and updates the add sprite and the layout script. It checks only
	/// scene readiness and the map guide, not mLoadingData.
	/// </summary>
	private void ChangeCurveMode()
	{
		if (m_isEndScene2 == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		m_lineToolStraight = false;
		m_addSprite.ToCurveMode();
		if ((bool)LayoutScript)
		{
			LayoutScript.ApplyLineTool();
		}
	}

	private void ChangeStraightMode()
	{
		if (m_isEndScene2 == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// The straight tool is allowed only when the path currently ends in a curve. Otherwise a
		// NEXT_CURVE notice is shown and the curve tool is forced instead.
		if (StaticObj.m_inputPath.IsLastCurve() == false)
		{
			PutMessage(NoticeMessage.NoticeType.NEXT_CURVE);
			ChangeCurveMode();
			return;
		}
		ChangeStraightForce();
	}

	/// <summary>
	/// Selects the straight tool with no guards and no path check, so callers must do those checks
	/// first.
	/// </summary>
	private void ChangeStraightForce()
	{
		m_lineToolStraight = true;
		m_addSprite.ToStraightMode();
		if ((bool)LayoutScript)
		{
			LayoutScript.ApplyLineTool();
		}
	}

	/// <summary>
	/// Only reports whether the editor accepts input right now; it changes nothing.
	/// </summary>
	public bool ButtonLayoutBank()
	{
		if (m_isEndScene2 == false) return false;
		if (StaticObj.mLoadingData == false) return false;
		if (IsMapGuideActive() == true) return false; // マップガイド表示中のボタン無効化

		return true;
	}

	public void ButtonLayoutCourseEnd(bool isFinish)
	{
		if (m_isEndScene2 == false) return;
		if (StaticObj.mLoadingData == false) return;
		if (IsMapGuideActive() == true) return; // マップガイド表示中のボタン無効化
		// When the course is already a loop, the button removes the goal instead. It deletes the
		// last segment through the undo history, returns to the curve tool and drops any preview.
		if (StaticObj.m_isLoop == true)
		{
			// ゴールを削除する
			StaticObj.m_undoLayout.Delete(StaticObj.m_inputPath.m_numSegment - 1);
			if (m_lineToolStraight == true)
			{
				ChangeCurveMode();
			}
			StaticObj.m_modifyPath.Clear();
			return;
		}
		NoticeMessage.NoticeType ret = NoticeMessage.NoticeType.EMPTY;
		StaticObj.m_modifyPath.Clear();
		// Closing the course needs at least two segments and at least one remaining segment.
		if (StaticObj.m_inputPath.m_numSegment < 2)
		{
			ret = NoticeMessage.NoticeType.SEGMENT_MIN;
		}
		else
		if (StaticObj.m_inputPath.GetSegmentRemains() < 1)
		{
			ret = NoticeMessage.NoticeType.SEGMENT_MAX;
		}
		else
		{
			// This is reached only with two or more segments, and the closing curve runs from the
			// path end back to the begin position and angle of segment 0.
			Segment? firstSeg = StaticObj.m_inputPath.GetSegment(0);
			double posX; double posY;
			StaticObj.m_inputPath.GetLastPos(out posX, out posY);
			double angle;
			StaticObj.m_inputPath.GetLastAngle(out angle);
			StaticObj.m_modifyPath.SetCurve(posX, posY, angle,
							firstSeg.Value.beginPos.x, firstSeg.Value.beginPos.y,
							firstSeg.Value.beginAngle, isFinish);
			StaticObj.m_idList = new System.Collections.Generic.List<int>();	// 壁+CP
			// HitCheck returns EMPTY when the closing curve hits nothing; any other value is the
			// notice to show.
			ret = StaticObj.m_modifyPath.HitCheck();
			// 衝突チェック時のゴールの強制表示
			if ((ret == NoticeMessage.NoticeType.EMPTY) && (StaticObj.m_undoLayout.Finish(isFinish) == false))
			{
				// ゴール座標が見つからない場合は、ゴールを配置できないためエラー
				ret = NoticeMessage.NoticeType.HIT_WALL;
			}
		}
		// On error the course length and the modify preview are drawn, the error mode is set, and
		// the message timer restarts at 0.
		if (ret != NoticeMessage.NoticeType.EMPTY)
		{
			DrawCourseLength(true);
			PutMessage(ret);
			DrawModify(true);
			StaticObj.ToPutErrorMode();
			m_messageTimer = 0.0f;
			return;	// エラー表示後は、位置を修正させるためModifyPathクリア禁止
		}
		// On success the preview is cleared, because Finish has placed the goal.
		StaticObj.m_modifyPath.Clear();
	}

	public void ButtonLayoutPhoto(bool isCarema)
	{
		// Records LAYOUT as the scene to return to. It then opens openNativeFiler when isCarema is
		// true and openNativeGallary otherwise, passing this editor as the receiver.
		StaticObj.m_prevScene = AdditiveSceneType.LAYOUT;
		if (isCarema == true)
		{
			CompanionPlugin.Instance.openNativeFiler(this);
		}
		else
		{
			CompanionPlugin.Instance.openNativeGallary(this);
		}
	}

	public void closeMenuTop()
	{
		if ((bool)m_getHeightMap)
		{
			m_getHeightMap.SetActive(false);
		}
	}

	/// <summary>
	/// Empties the course: paths, loop flag, item sprites, road labels, map, add sprite moved to
	/// the origin, control points, undo history and every line and item mesh, then forces the curve
	/// tool. Only mLoadingData is checked, so it runs even while a map guide is showing.
	/// </summary>
	public void ButtonInitCourse()
	{
		if (StaticObj.mLoadingData == false) return;
		StaticObj.m_inputPath.Clear();		// 入力情報消去
		StaticObj.m_modifyPath.Clear();		// 入力情報消去
		// The random rail unit function is set again after Clear, but only when an item manager
		// exists.
		if (m_selectItemManager != null)
		{
			StaticObj.m_inputPath.SetItemRandFunc( m_selectItemManager.GetRandomRailUnit );
		}
		StaticObj.m_isLoop = false;
		m_itemSpriteManager.DestroySprite();
		m_roadInfoManager.DestroyLabel();
		m_map.Clear();
		StaticObj.m_browseView = false;
		m_addSprite.Move(0.0, 0.0);
		m_controlPointManager.DestroySprite();
		m_controlPointManager.Deselected();
		StaticObj.m_undoLayout.Clear();			// Undo、Redo履歴のクリア
		m_mesh1.Clear();
		m_mesh2.Clear();
		ࢽ.Clear();
		ࡏ.Clear();
		gn.Clear();
		ࡄ.Clear();
		ࣁ.Clear();
		gr.Clear();
		gh.Clear();
		gk.Clear();
		ࣆ.Clear();
		gt.Clear();
		ࠊ.Clear();
		gx.Clear();
		ࢮ.Clear();
		hb.Clear();
		ࢱ.Clear();
		he.Clear();
		ࢡ.Clear();

		ChangeCurveMode();

	}

	public void ButtonPopupCancel()
	{
		// Calls the pending cell callback once with 0 and then clears it, so a second cancel does
		// nothing.
		if (m_sprCellCallBack != null)
		{
			m_sprCellCallBack(0);
			m_sprCellCallBack = null;
		}
	}

	public void ButtonToABTrackMode()
	{
		// The mode setup runs only on a real change of m_isCurbMode, so each switch happens once.
		if (StaticObj.m_isCurbMode == true)
		{
			StaticObj.m_isCurbMode = false;
			ToABTrackMode();
		}
	}

	public void ButtonToCurbMode()
	{
		if (StaticObj.m_isCurbMode == false)
		{
			StaticObj.m_isCurbMode = true;
			ToCurbMode();
		}
	}
	
	/// <summary>
	/// Finds each decorate child object by name, hides it, gives its renderer a new material and
	/// empties its mesh, so nothing is drawn until a mesh is built. Line and side objects use
	/// "Custom/VColorTransparent"; item, curb and hit objects use "Unlit/Transparent Colored" with
	/// a texture from Resources. A missing shader throws an exception and stops the setup, while a
	/// missing texture only leaves that material without a texture.
	/// </summary>
	private void StartDecorate()
	{
		Shader vShader;
		{
			string text = "Custom/VColorTransparent";
			vShader = Shader.Find(text);
			if (vShader == null)
			{
				string exceptionText = "Shader \"" + text + "\" is not found.";
				throw (new Exception(exceptionText));
			}
		}
		ࢿ = this.gameObject.transform.FindChild("ItemLineLeft").gameObject;
		if ((bool)ࢿ)
		{
			ࢿ.SetActive(false);
			ge = ࢿ.GetComponent<MeshRenderer>();
			if (ge != null)
			{
				ge.material = new Material(vShader);
			}
			ࢽ = ࢿ.GetComponent<MeshFilter>().mesh;
			if (ࢽ != null)
			{
				ࢽ.Clear();
			}
		}
		gf = this.gameObject.transform.FindChild("ItemLineRight").gameObject;
		if ((bool)gf)
		{
			gf.SetActive(false);
			ࡅ = gf.GetComponent<MeshRenderer>();
			if (ࡅ != null)
			{
				ࡅ.material = new Material(vShader);
			}
			ࡏ = gf.GetComponent<MeshFilter>().mesh;
			if (ࡏ != null)
			{
				ࡏ.Clear();
			}
		}
		ࢎ = this.gameObject.transform.FindChild("CurbLineLeft").gameObject;
		if ((bool)ࢎ)
		{
			ࢎ.SetActive(false);
			gm = ࢎ.GetComponent<MeshRenderer>();
			if (gm != null)
			{
				gm.material = new Material(vShader);
			}
			gn = ࢎ.GetComponent<MeshFilter>().mesh;
			if (gn != null)
			{
				gn.Clear();
			}
		}
		go = this.gameObject.transform.FindChild("CurbLineRight").gameObject;
		if ((bool)go)
		{
			go.SetActive(false);
			ࢍ = go.GetComponent<MeshRenderer>();
			if (ࢍ != null)
			{
				ࢍ.material = new Material(vShader);
			}
			ࡄ = go.GetComponent<MeshFilter>().mesh;
			if (ࡄ != null)
			{
				ࡄ.Clear();
			}
		}
		ࡤ = this.gameObject.transform.FindChild("Center").gameObject;
		if ((bool)ࡤ)
		{
			ࡤ.SetActive(false);
			gl = ࡤ.GetComponent<MeshRenderer>();
			if (gl != null)
			{
				gl.material = new Material(vShader);
			}
			ࣆ = ࡤ.GetComponent<MeshFilter>().mesh;
			if (ࣆ != null)
			{
				ࣆ.Clear();
			}
		}
		// LA, LB, RA and RB get the same shader and empty mesh as the item and curb lines.
		gz = this.gameObject.transform.FindChild("LA").gameObject;
		if ((bool)gz)
		{
			gz.SetActive(false);
			ha = gz.GetComponent<MeshRenderer>();
			if (ha != null)
			{
				ha.material = new Material(vShader);
			}
			hb = gz.GetComponent<MeshFilter>().mesh;
			if (hb != null)
			{
				hb.Clear();
			}
		}
		ࢁ = this.gameObject.transform.FindChild("LB").gameObject;
		if ((bool)ࢁ)
		{
			ࢁ.SetActive(false);
			hc = ࢁ.GetComponent<MeshRenderer>();
			if (hc != null)
			{
				hc.material = new Material(vShader);
			}
			ࢱ = ࢁ.GetComponent<MeshFilter>().mesh;
			if (ࢱ != null)
			{
				ࢱ.Clear();
			}
		}
		ࢪ = this.gameObject.transform.FindChild("RA").gameObject;
		if ((bool)ࢪ)
		{
			ࢪ.SetActive(false);
			hd = ࢪ.GetComponent<MeshRenderer>();
			if (hd != null)
			{
				hd.material = new Material(vShader);
			}
			he = ࢪ.GetComponent<MeshFilter>().mesh;
			if (he != null)
			{
				he.Clear();
			}
		}
		hf = this.gameObject.transform.FindChild("RB").gameObject;
		if ((bool)hf)
		{
			hf.SetActive(false);
			ࢃ = hf.GetComponent<MeshRenderer>();
			if (ࢃ != null)
			{
				ࢃ.material = new Material(vShader);
			}
			ࢡ = hf.GetComponent<MeshFilter>().mesh;
			if (ࢡ != null)
			{
				ࢡ.Clear();
			}
		}
		Shader tShader;
		{
			string text = "Unlit/Transparent Colored";
			tShader = Shader.Find(text);
			if (tShader == null)
			{
				string exceptionText = "Shader \"" + text + "\" is not found.";
				throw (new Exception(exceptionText));
			}
		}
		// Each object gets its own material, and objects sharing a texture load it again through
		// Resources.Load for each material.
		ࢆ = this.gameObject.transform.FindChild("ItemCurrent").gameObject;
		if ((bool)ࢆ)
		{
			ࢆ.SetActive(false);
			gg = ࢆ.GetComponent<MeshRenderer>();
			if (gg != null)
			{
				gg.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/ItemCurrent") as Texture2D;
				if (t != null)
				{
					gg.material.mainTexture = t;
				}
			}
			ࣁ = ࢆ.GetComponent<MeshFilter>().mesh;
			if (ࣁ != null)
			{
				ࣁ.Clear();
			}
		}
		ࢨ = this.gameObject.transform.FindChild("ItemLeft").gameObject;
		if ((bool)ࢨ)
		{
			ࢨ.SetActive(false);
			ࡊ = ࢨ.GetComponent<MeshRenderer>();
			if (ࡊ != null)
			{
				ࡊ.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Item") as Texture2D;
				if (t != null)
				{
					ࡊ.material.mainTexture = t;
				}
			}
			gh = ࢨ.GetComponent<MeshFilter>().mesh;
			if (gh != null)
			{
				gh.Clear();
			}
		}
		gi = this.gameObject.transform.FindChild("ItemRight").gameObject;
		if ((bool)gi)
		{
			gi.SetActive(false);
			gj = gi.GetComponent<MeshRenderer>();
			if (gj != null)
			{
				gj.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Item") as Texture2D;
				if (t != null)
				{
					gj.material.mainTexture = t;
				}
			}
			gk = gi.GetComponent<MeshFilter>().mesh;
			if (gk != null)
			{
				gk.Clear();
			}
		}
		gp = this.gameObject.transform.FindChild("CurbCurrent").gameObject;
		if ((bool)gp)
		{
			gp.SetActive(false);
			gq = gp.GetComponent<MeshRenderer>();
			if (gq != null)
			{
				gq.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/CurbCurrent") as Texture2D;
				if (t != null)
				{
					gq.material.mainTexture = t;
				}
			}
			gr = gp.GetComponent<MeshFilter>().mesh;
			if (gr != null)
			{
				gr.Clear();
			}
		}
		ࠨ = this.gameObject.transform.FindChild("CurbLeft").gameObject;
		if ((bool)ࠨ)
		{
			ࠨ.SetActive(false);
			gs = ࠨ.GetComponent<MeshRenderer>();
			if (gs != null)
			{
				gs.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Curb") as Texture2D;
				if (t != null)
				{
					gs.material.mainTexture = t;
				}
			}
			gt = ࠨ.GetComponent<MeshFilter>().mesh;
			if (gt != null)
			{
				gt.Clear();
			}
		}
		gu = this.gameObject.transform.FindChild("CurbRight").gameObject;
		if ((bool)gu)
		{
			gu.SetActive(false);
			ࡔ = gu.GetComponent<MeshRenderer>();
			if (ࡔ != null)
			{
				ࡔ.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Curb") as Texture2D;
				if (t != null)
				{
					ࡔ.material.mainTexture = t;
				}
			}
			ࠊ = gu.GetComponent<MeshFilter>().mesh;
			if (ࠊ != null)
			{
				ࠊ.Clear();
			}
		}
		gv = this.gameObject.transform.FindChild("HitLeft").gameObject;
		if ((bool)gv)
		{
			gv.SetActive(false);
			gw = gv.GetComponent<MeshRenderer>();
			if (gw != null)
			{
				gw.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Hit") as Texture2D;
				if (t != null)
				{
					gw.material.mainTexture = t;
				}
			}
			gx = gv.GetComponent<MeshFilter>().mesh;
			if (gx != null)
			{
				gx.Clear();
			}
		}
		ࡗ = this.gameObject.transform.FindChild("HitRight").gameObject;
		if ((bool)ࡗ)
		{
			ࡗ.SetActive(false);
			gy = ࡗ.GetComponent<MeshRenderer>();
			if (gy != null)
			{
				gy.material = new Material(tShader);
				Texture2D t = Resources.Load("Textures/Hit") as Texture2D;
				if (t != null)
				{
					gy.material.mainTexture = t;
				}
			}
			ࢮ = ࡗ.GetComponent<MeshFilter>().mesh;
			if (ࢮ != null)
			{
				ࢮ.Clear();
			}
		}
		ࠏ = GameObject.Find("UI Root TrackEditor/RootContainer/ItemContainer");
		if ((bool)ࠏ)
		{
		}
		// The item cursor is set up at 0,0 with the item view and hit sizes, then disabled so it
		// stays hidden until it is used.
		ࠤ = GameObject.Find("UI Root TrackEditor/RootContainer/CursorItem");
		if ((bool)ࠤ)
		{
			m_itemCursor = ࠤ.GetComponent("ItemCursor") as ItemCursor;
			if ((bool)m_itemCursor)
			{
				m_itemCursor.Init(0.0, 0.0, StaticObj.ITEM_VIEW_SIZE, StaticObj.ITEM_HIT_SIZE);
				m_itemCursor.Disable();
			}
		}
	}

}
