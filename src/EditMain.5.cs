using UnityEngine;
using System.IO;
using System.Linq.Expressions;
using System;
using Lorvaren;

#if !UNITY_EDITOR && UNITY_ANDROID
using Lorvaren.CustomException;
#endif

public partial class EditMain : MonoBehaviour
{
	void OnPressLayout(bool pressed)
	{
		if (fftCalc >= 0f) return;
		if (pressed == true) {//pressed
			if (iTouchBase == -1000) {//first touch
				if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -2 || UICamera.currentTouchID == 0) {//mouse Left Clicked or Touch
					iTouchBase = UICamera.currentTouchID;//first touch
					fTriggerUndoBG = 0f;
					fTriggerResetBG = 0f;
					av2CenterPivot.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
					av2CenterBG.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);

					double fFromPathRatio = 0;

					if (StaticObj.m_bias || StaticObj.m_drive || UICamera.currentTouchID == (-2) || StaticObj.m_browseView) {
						ctrlscript.Select1st();
					}
					else if (StaticObj.m_saloonMode == false
					         && btnAdd.IsTouched()) {
						btnAdd.Selected();
						DrawAddLine();

						NoticeMessage.NoticeType noticeFlag = NoticeMessage.NoticeType.EMPTY;
						if (StaticObj.m_inputPath.GetSegmentRemains() < 1) {
							//segment max
							noticeFlag = NoticeMessage.NoticeType.SEGMENT_MAX;
							PutMessage(noticeFlag);
							DrawModify(true);
						}
						else {
							noticeFlag = StaticObj.m_modifyPath.HitCheck();
							if (noticeFlag != NoticeMessage.NoticeType.EMPTY) {
								PutMessage(noticeFlag);
								DrawModify(true);
							}
							else {
								DrawModify(false);
							}
							DrawCourseLength(true);
						}
						EnableRoadOutline();
					}
					else if (bEndOfCurve && btnDel.IsTouched()) {
						btnDel.Selected();
						DrawModify(false);
						EnableRoadOutline();
					}
					else {
						if (bEndOfCurve) {
							iTouchedSegmentIndex = StaticObj.m_inputPath.GetTouchedSegment(0.045, ref fFromPathRatio, -1);
							if (iTouchedSegmentIndex >= 0) {//hit sprite
								StaticObj.m_modifyPath.Clear();
								if (iTouchedSegmentIndex == 0) {//main-straight // pass
									Segment? temp = StaticObj.m_inputPath.GetSegment(iTouchedSegmentIndex);
									if (temp.HasValue) {
										StaticObj.m_modifyPath.SetBySegment((Segment)temp);
									}
									iTouchedSegmentIndex = (-1);
									StaticObj.m_modifyPath.Clear();
								}
								else {
									StaticObj.ToSegmentMode();//fromPaths
									Segment? temp = StaticObj.m_inputPath.GetSegment(iTouchedSegmentIndex);
									if (temp.HasValue) {
										StaticObj.m_modifyPath.SetBySegment((Segment)temp);
									}
									DrawModify(false);
								}
								EnableRoadOutline();
								return;
							}
						}
						ctrlscript.Select1st();
					}
				}
			} else if (iTouchX == -1000) {//second touch
				iTouchX = UICamera.currentTouchID;
				if (StaticObj.m_bias || StaticObj.m_drive) {
					ctrlscript.Select2nd();
				}
				else if (fTriggerResetBG >= 0f
				         && fTriggerResetBG <= 0.1) {
					btnAdd.Deselected();
					DrawAddLine();
					StaticObj.m_modifyPath.Clear();
					listSpriteToRotate.Clear();
					btnDel.Deselected();
					ctrlscript.Select1st(ref av2CenterBG);
					ctrlscript.Select2nd();
					DisableRoadOutline();
				}
				fTriggerResetBG = -1f;
			} else {//touch more than 3
				touchMore3rd();
			}
		} else if (UICamera.currentTouchID == iTouchBase) {// released touch #0
			iTouchBase = -1000;
			fTriggerUndoBG = -1f;
			fTriggerResetBG = -1f;
			if (StaticObj.m_addMode == true) {
				if (btnAdd.isSpriteTouched == true) {
					NoticeMessage.NoticeType noticeFlag = StaticObj.m_modifyPath.HitCheck();
					if(noticeFlag == NoticeMessage.NoticeType.EMPTY) {
						double lDeviceX = btnAdd.GetDeviceX();
						double lDeviceY = btnAdd.GetDeviceY();
						//different from camera-capture
						if(UICamera.currentTouch.current.name == "EditMain") {
							if(lDeviceX > 0) {//to left is not touch
								if(lDeviceX < NGUITools.screenSize.x) {
									if(lDeviceY > 0) {//under is not touch
										if(lDeviceY < NGUITools.screenSize.y) {
											//under LayoutEditButton
											
											if(btnAdd.IsLoop() == true) {
												StaticObj.ToNothingMode();
												ButtonLayoutCourseEnd(false);
											}
											else {
												if(btnAdd.IsCurve() == false) {
													StaticObj.m_undoLayout.SetStraight(
															btnAdd.GetLastMapX(), 
															btnAdd.GetLastMapY(),
															false
													);
												}
												else {
													StaticObj.m_undoLayout.SetCurve(
															btnAdd.GetLastMapX(),
															btnAdd.GetLastMapY()
													);
												}
											}
											if(btnAdd.IsCurve() == false) {
												ChangeCurveMode();//default is curve
											}
										}
									}
								}
							}
						}
					}
					btnAdd.Deselected();
					StaticObj.m_modifyPath.Clear();
					listSpriteToRotate.Clear();
					SetAddSprite();
				}
			}
			else if (StaticObj.m_modifyMode == true
			|| StaticObj.m_memoMode == true) {//select again
				if (btnDel.isSpriteTouched == true) {
					NoticeMessage.NoticeType noticeFlag = StaticObj.m_modifyPath.HitCheck();
					if(noticeFlag == NoticeMessage.NoticeType.EMPTY) {//
						bool applied = false;
						double lDeviceX = btnDel.GetDeviceX();
						double lDeviceY = btnDel.GetDeviceY();
						if(UICamera.currentTouch.current.name == "EditMain") {
							if(lDeviceX > 0) {//to left is not touch
								if(lDeviceX < NGUITools.screenSize.x) {
									if(lDeviceY > 0) {//under is not touch
										if(lDeviceY < NGUITools.screenSize.y) {
											//under LayoutEditButton
											if(btnDel.IsTouchRotate()) {
												StaticObj.m_undoLayout.ModifyRotate(
														btnDel.GetSegmentIndex(), btnDel.GetDiffAngle());
											}
											else if(btnDel.IsLoop()) {
												StaticObj.ToNothingMode();
												//erase last index
												StaticObj.m_undoLayout.Delete(
												StaticObj.m_inputPath.m_segmentCount - 1);
												ButtonLayoutCourseEnd(StaticObj.m_inputPath.GetLastTight());//restore Aspect
											}
											else {
												StaticObj.m_undoLayout.ModifyMove(
														btnDel.GetSegmentIndex(), 
														btnDel.GetNewX(), btnDel.GetNewY());
											}
											applied = true;
										}
									}
								}
							}
						}
						
						//rollback
						if(applied == false) {
							btnDel.CreateSprite(ref StaticObj.m_inputPath);
							MoveSprite();
						}
					}
					else {
						btnDel.CreateSprite(ref StaticObj.m_inputPath);
						MoveSprite();
					}
				}
				btnDel.Deselected();
				StaticObj.m_modifyPath.Clear();
				listSpriteToRotate.Clear();
			}
			else if (StaticObj.m_bias == true || StaticObj.m_drive == true) {
				deselect1stInScrollMode();
			}
			else if (StaticObj.m_segmentMode == true) {//ignore
			}
			else if (StaticObj.m_rotateMode == true
			|| StaticObj.m_moveMode == true) {//done action
				StaticObj.m_modifyPath.Clear();
				listSpriteToRotate.Clear();
				StaticObj.ToNothingMode();
			}
			DrawCourseLength(false);
		} else if (UICamera.currentTouchID == iTouchX) {// released touch #1
			iTouchX = -1000;
			if (StaticObj.m_bias == true || StaticObj.m_drive == true) {
				deselect2ndInScrollMode();
			}
		} else if (StaticObj.m_bias == true || StaticObj.m_drive == true) {
			deselectInScrollMode();
		}
		if(iTouchBase == -1000 && iTouchX == -1000) {// all released touch
			StaticObj.ToNothingMode();//clear for sure
			DisableRoadOutline();
		}
	}

	void touchMore3rd () {
		if (StaticObj.m_bias == true || StaticObj.m_drive == true) {
			Vector2 touchPos = new Vector2(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			float fDistFromTouch = ctrlscript.get1st2ndDistance();
			float temp1st = ctrlscript.calc1stPosDistance(touchPos);
			float temp2nd = ctrlscript.calc2ndPosDistance(touchPos);
			if (fDistFromTouch < temp1st && temp2nd < temp1st) {
				iTouchX = UICamera.currentTouchID;
				ctrlscript.Select2nd();
			}
			if (fDistFromTouch < temp2nd && temp1st < temp2nd) {
				iTouchBase = UICamera.currentTouchID;
				ctrlscript.Select1st();
			}
		}
	}

	void deselectInScrollMode() {
	}

	void deselect1stInScrollMode() {
		if (UICamera.CountInputSources() > 2) {
			int searchId = searchLongestDistanceTouchID(1);
			if (searchId >= 0) {
				ctrlscript.Select1st(UICamera.GetTouch(searchId).pos, true);
				iTouchBase = searchId;
			}
		}else if (UICamera.CountInputSources() == 2) {
			ctrlscript.CopyFrom2ndTo1st();
			ctrlscript.Deselect2nd();
			iTouchBase = iTouchX;
			iTouchX = -1000;
		}
		else {
			ctrlscript.Deselect1st ();
			ctrlscript.Deselect2nd ();
			iTouchBase = -1000;
			iTouchX = -1000;
		}
	}
	
	void deselect2ndInScrollMode() {
		if (UICamera.CountInputSources() > 2) {
			int searchId = searchLongestDistanceTouchID(0);
			if (searchId >= 0) {
				ctrlscript.Select2nd(UICamera.GetTouch(searchId).pos);
			}
			iTouchX = searchId;
		}else {
			ctrlscript.Deselect2nd ();
		}
	}
	
	int searchLongestDistanceTouchID(int which) {
		int returnID = (-1);
		float longestDistance = 0;
		CalcDistance func;
		if (which == 0) {
			func = new CalcDistance(ctrlscript.calc1stPosDistance);
		}else {
			func = new CalcDistance(ctrlscript.calc2ndPosDistance);
		}

		for (int searchID = 0; searchID < 10; searchID += 1) {
			UICamera.MouseOrTouch touchState = UICamera.GetTouch(searchID);
			if (touchState.pressStarted == true) {
				float newDist = func.Invoke(touchState.pos);
				if (newDist > longestDistance) {
					longestDistance = newDist;
					returnID = searchID;
				}
			}
		}
		return returnID;
	}

	void OnDragLayout(Vector2 delta) {
		if (fftCalc >= 0f) return;
		if (UICamera.currentTouchID == iTouchBase) {//first touch
			av2CenterBG.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			fTriggerUndoBG = (-1f);
			if (StaticObj.m_bias == true || StaticObj.m_drive == true) {
				ctrlscript.updateTouchPos(iTouchBase, iTouchX);
				ctrlscript.Drag1st();
				MoveBG();
			}
			else if (StaticObj.m_addMode == true) {//add-mode
				btnAdd.Drag();
				NoticeMessage.NoticeType noticeFlag = NoticeMessage.NoticeType.EMPTY;
				if (StaticObj.m_inputPath.GetSegmentRemains() < 1) {
					//segment max
					noticeFlag = NoticeMessage.NoticeType.SEGMENT_MAX;
					PutMessage(noticeFlag);
					DrawModify(true);
				}
				else {
					noticeFlag = StaticObj.m_modifyPath.HitCheck();
					if (noticeFlag != NoticeMessage.NoticeType.EMPTY) {
						PutMessage(noticeFlag);
						DrawModify(true);
					}
					else {
						DrawModify(false);
					}
					DrawCourseLength(true);
				}
			}
			else if (StaticObj.m_modifyMode == true
			|| StaticObj.m_memoMode == true) {//modify-mode
				btnDel.Drag();
				NoticeMessage.NoticeType noticeFlag = StaticObj.m_modifyPath.HitCheck();
				if (noticeFlag != NoticeMessage.NoticeType.EMPTY) {
					PutMessage(noticeFlag);
					DrawModify(true);
				}
				else {
					DrawModify(false);
				}
				DrawCourseLength(true);
			}
		} else if (UICamera.currentTouchID == iTouchX) {//second touch
			if (StaticObj.m_bias == true || StaticObj.m_drive == true) {//second-touch
				ctrlscript.updateTouchPos(iTouchBase, iTouchX);
				ctrlscript.Drag2nd();
				MoveBG();
			}
		}
	}

	void SetAddSprite() {
		if (btnDel.GetControlPointCount() == 0) {
			btnAdd.Move(0.0d, 0.0d);
		}
		else {
			btnAdd.UpdatePos();
			DrawAddLine();
		}
	}

	public bool Load() {
		Console.WriteLine("{0}", Application.persistentDataPath);
		string folder = Application.persistentDataPath;
		string[] files = Directory.GetFiles(folder, "*.Bin", SearchOption.TopDirectoryOnly);
		string loadFileName = StaticObj.m_saveDataManager.GetCurrentUniqueID();
		
		if(loadFileName == string.Empty
		   && files.Length > 0) {
			Array.Sort(files);
			Array.Reverse(files);
			loadFileName = Path.GetFileNameWithoutExtension(files[0]);
		}
		if (loadFileName == string.Empty) {
			return false;
		}
		ButtonInitCourse();

		FileStream fs = null;
		string fullpath = Application.persistentDataPath + "/" + loadFileName + EXTENSION_RAW;
		NGUIDebug.Clear();
		NGUIDebug.Log ("Load from " + Application.persistentDataPath + "/" + loadFileName);
		RawData dataRaw = new RawData(string.Empty);
		try {
			fs = new FileStream(fullpath, FileMode.Open, FileAccess.Read);
			if (fs.CanRead == false) {
				NGUIDebug.Log ("Load Error: File is not readable.");
				throw new Exception ();
			}
			dataRaw.Load(ref fs);

			if (dataRaw.m_resourceName != string.Empty) {
				strPhotoName = dataRaw.m_resourceName;
				vLoadPath_Pos = dataRaw.m_Pos;
				vLaodPath_Angle = dataRaw.m_Angle;
				vLoadPath_Scale = dataRaw.m_Scale;
			}
		} catch (Exception e) {
			NGUIDebug.Log ("Load Error: " + e.Message);
		}finally {
			if(fs != null) {
				fs.Close();
			}
		}
		StaticObj.m_sceneryIndex = dataRaw.m_sceneryType;
		StaticObj.m_roadWidthT = dataRaw.m_roadWidth;
		StaticObj.m_saloonMode = dataRaw.m_layoutFixed;
		StaticObj.m_randSeed = dataRaw.m_randSeed;
		StaticObj.m_inputPath.m_curbWidth = dataRaw.m_curbWidth;
		PathData pSave = dataRaw.m_tracks;
		
		for (int i = 0; i < pSave.m_segmentCount; i += 1) {
			if(pSave.GetSegment(i).HasValue == false) {
				break;
			}
			Segment segL = (Segment)pSave.GetSegment(i);
			if(i == 0) {
				MapVector2 ver = new MapVector2();
				ver.SetMapPos(segL.beginPos.x, segL.beginPos.y);
				StaticObj.m_undoLayout.SetMainStraight(
					segL.beginPos.x, segL.beginPos.y,
					segL.endPos.x, segL.endPos.y,
					false);
				btnAdd.ToCurveMode();
				continue;
			}
			if(segL.isCurve == true) {
				StaticObj.m_undoLayout.SetCurveWithAngle(
					segL.endPos.x, segL.endPos.y, 
					segL.endAngle, segL.isTight
				);
			}
			else {
				StaticObj.m_undoLayout.SetStraight(
					segL.endPos.x, segL.endPos.y, 
					segL.isTight
				);
			}
		}
		CalcLayout();
		StaticObj.m_inputPath.CopyDeco(ref pSave);
		CalcCrowdCount();
		
		StaticObj.m_undoLayout.Clear();
		StaticObj.m_saved = false;
		StaticObj.m_saveDataManager.m_isNew = false;
		return true;
	}

	void ChangeSceneryName() {
		string[] sSceneryName = new string[]
		{
			string.Empty,
			StaticText.SCENERY_1,
			StaticText.SCENERY_2,
			StaticText.SCENERY_3,
			StaticText.SCENERY_4,
			StaticText.SCENERY_5,
			StaticText.SCENERY_6
		};
		
		if(goCourseName == null) {
			goCourseName = GameObject.Find("UI Root TrackEditor/RootContainer/CourseName");
			if(goCourseName) {
				labelCourseName = goCourseName.GetComponent<UILabel>();
			}
		}
		if(labelCourseName) {
			MetaData meta = StaticObj.m_saveDataManager.GetCurrentMetaData();
			if (meta != null) {
				labelCourseName.text = meta.m_courseName;
			}
		}
		if(goSceneryName == null) {
			goSceneryName = GameObject.Find("UI Root TrackEditor/RootContainer/Information/SceneryName");
			if(goSceneryName) {
				uilabelSceneryName = goSceneryName.GetComponent("UILabel") as UILabel;
			}
		}
		if(uilabelSceneryName) {
			uilabelSceneryName.text = sSceneryName[StaticObj.m_sceneryIndex];
		}
		if(goCourseLength == null) {
			goCourseLength = GameObject.Find("UI Root TrackEditor/RootContainer/Information/CourseLength");
			if(goCourseLength) {
				uilabelCourseLength = goCourseLength.GetComponent("UILabel") as UILabel;
				if(uilabelCourseLength) {
					if(UnitManager.isMiles()){
						uilabelCourseLength.text = UnitManager.getKMeterMiles(0d);
					}
					else{
						uilabelCourseLength.text = UnitManager.getMeterIntFt(0d);
					}
				}
			}
		}
		if(goCourseRemains == null) {
			goCourseRemains = GameObject.Find("UI Root TrackEditor/RootContainer/Information/CourseRemains");
			if(goCourseRemains) {
				uilabelCourseRemains = goCourseRemains.GetComponent("UILabel") as UILabel;
				if(uilabelCourseRemains) {
					if(UnitManager.isMiles()){
						uilabelCourseRemains.text = UnitManager.getKMeterMiles(10000d * 1.0d);//magic number
					}
					else{
						uilabelCourseRemains.text = UnitManager.getMeterIntFt(10000d * 1.0d);//magic number
					}
				}
			}
		}
		if(goCornerCount == null) {
			goCornerCount = GameObject.Find("UI Root TrackEditor/RootContainer/Information/CornerCount");
			if(goCornerCount) {
				uilabelCornerCount = goCornerCount.GetComponent("UILabel") as UILabel;
				if(uilabelCornerCount) {
					uilabelCornerCount.text = "0";
				}
			}
		}
		if(goRoadLength == null) {
			goRoadLength = GameObject.Find("UI Root TrackEditor/RootContainer/Information/RoadWidth");
			if(goRoadLength) {
				uilabelRoadWidth = goRoadLength.GetComponent("UILabel") as UILabel;
				if(uilabelRoadWidth) {
					uilabelRoadWidth.text = UnitManager.getMeterIntFt (10d);
				}
			}
		}
	}
	
	public void UpdateRoadWidthInfo () {
		if (uilabelRoadWidth) {
			uilabelRoadWidth.text = UnitManager.getMeterIntFt (StaticObj.m_roadWidthT);
		}
	}

	public void ActiveMapGuide (int mode) {
		ActiveScene(AdditiveSceneType.MAPGUIDE);

		Transform body = GameObject.Find ("/UI Root MapGuide/Container/Body").transform;
		for (int i = 0; i < body.childCount; i += 1) {
			body.GetChild (i).gameObject.SetActive (i == mode ? true : false);
		}

		string key = string.Empty;
		switch (mode) {
		case 1:
			key = "TUTORIAL_D_TITLE";
			break;
		case 2:
			key = "TUTORIAL_E_TITLE";
			break;
		default:
			key = "TUTORIAL_C_TITLE";
			break;
		}
		UILabel title = GameObject.Find ("/UI Root MapGuide/Container/Header/Title").GetComponent<UILabel> ();
		title.text = Localization.Get (key);

		UIButton button = GameObject.Find ("/UI Root MapGuide/Container/Footer/Button").GetComponent<UIButton> ();
		uiEventListenerSignup = EventDelegate.Set (button.onClick, DeactiveMapGuide);

		TweenPosition tween = GameObject.Find ("/UI Root MapGuide/Container").GetComponent<TweenPosition>();
		tween.Play ();
	}

	public void DeactiveMapGuide () {
		TweenPosition tween = GameObject.Find ("/UI Root MapGuide/Container").GetComponent<TweenPosition>();
		tween.ResetToBeginning ();

		DeactiveScene (AdditiveSceneType.MAPGUIDE);
	}

	private void ActiveMessageBox () {
		if (SingletonMonoBehaviour<CompanionPlugin>.Instance.IsSignin ()) {
			UploadTED ();
		}
		else {
			queueUploadState.Enqueue (UploadState.SIGNIN_EXEC);
		}
	}
	
	private void DeactiveMessageBox () {
	}

	private void UpdateMessageBox () {
		if (uploadState != UploadState.NOTHING) {
			string forward = Localization.Get ("FORWARD");
			switch (uploadState) {
			case UploadState.SIGNIN_EXEC :
				StaticObj.m_dialogManager.Open (DialogManager.DialogMode.NO_BUTTON, forward, StaticText.SIGNIN, DialogCloseCallback);
				SingletonMonoBehaviour<CompanionPlugin>.Instance.Signin ();
				break;
			case UploadState.UPLOAD_EXEC :
				MetaData meta = StaticObj.m_saveDataManager.GetCurrentMetaData();
				if (meta == null) {
					bytesImage = null;
					StaticObj.m_dialogManager.OpenOrReplace (DialogManager.DialogMode.OK, forward, StaticText.UPLOAD_FAILED, DialogCloseCallback);
				}
				else {
					StaticObj.m_dialogManager.OpenOrReplace (DialogManager.DialogMode.NO_BUTTON_WITH_ANIMATION, forward, StaticText.UPLOAD, DialogCloseCallback);
					SingletonMonoBehaviour<CompanionPlugin>.Instance.Upload (ref bytesImage, meta.m_courseName);
					bytesImage = null;
				}
				break;
			default :
				break;
			}
			uploadState = UploadState.NOTHING;
		}
		if (queueUploadState.Count > 0) {
			uploadState = queueUploadState.Dequeue ();
		}
	}
	
	private void callBackUndo(UndoSys.CommandType type, ICommand icomm) {
		if (mode != AdditiveSceneType.LAYOUT && mode != AdditiveSceneType.DECORATE) {
			return;
		}
		if (undoBtn) {
			undoBtn.alpha = StaticObj.m_undoLayout.CanUndo () ? 1f : 0.25f;
		}
		if (redoBtn) {
			redoBtn.alpha = StaticObj.m_undoLayout.CanRedo () ? 1f : 0.25f;
		}
		if (type != UndoSys.CommandType.LAYOUT_SPLIT_CURVE
		    && type != UndoSys.CommandType.LAYOUT_SPLIT_STRAIGHT
		    && type != UndoSys.CommandType.LAYOUT_CHANGE_STOC
		    && type != UndoSys.CommandType.DECO_SET_POINT_ITEM
		    && type != UndoSys.CommandType.DECO_MOVE_ITEM
		    && type != UndoSys.CommandType.DECO_DELETE_ITEM) {

			CalcLayout ();
			if (icomm != null) {
				icomm.GetRelocatedItems ();
			}
			DrawCourse (true);
			StaticObj.m_inputPath.CreateItemLineMesh (ref goRail, ref goRail2, ref goCenter, TrackColor.color, CenterColor.color);
			StaticObj.m_inputPath.CreateHitMesh (ref goSurface, ref goRail3, OccupiedColor.color, StaticObj.m_isCurbMode);
			StaticObj.m_inputPath.CreateCurbLineMesh (ref goCurb, ref goCurbLine, TrackColor.color);
			DrawCourseLength(false);
		}
		else if (type == UndoSys.CommandType.LAYOUT_SPLIT_CURVE
		    ||   type == UndoSys.CommandType.LAYOUT_SPLIT_STRAIGHT
		    ||   type == UndoSys.CommandType.LAYOUT_CHANGE_STOC) {
			StaticObj.m_inputPath.CreateVposList ();
			DrawCourse (true);
		}
		if (type != UndoSys.CommandType.DECO_SET_POINT_ITEM
		    && type != UndoSys.CommandType.DECO_MOVE_ITEM
		    && type != UndoSys.CommandType.DECO_DELETE_ITEM) {
			btnDel.CreateSprite (ref StaticObj.m_inputPath);
			MoveSprite ();
		}
		if (btnPhotoControl != null) {
			btnPhotoControl.ApplyCourseEnd ();
		}

		StaticObj.m_inputPath.CreateItemMesh (ref goDeco, ref goDeco2, ItemColor.color);
		StaticObj.m_inputPath.CreateCurbMesh (ref goCurbL, ref goCurbR, ItemColor.color);
		if (sprMounts != null) {
			sprMounts.CreateItemSprite (StaticObj.m_isCurbMode);
		}
		CalcCrowdCount ();
		if (dispCrowdCount != null) {
			dispCrowdCount.CreateLabel ();
		}
		if (mode == AdditiveSceneType.DECORATE) {
			dragCtrlr.SetNewInfo (false, false, 0, 0, true);
			ucamera.SetVpos (dragCtrlr.CalcVPos ());
			MapVector2.SetViewPos (dragCtrlr.viewPosX, dragCtrlr.viewPosY);
			MoveBG ();
		}
		StaticObj.m_saved = true;
	}
	
	private void CalcLayout () {
		UnityEngine.Random.seed = StaticObj.m_randSeed;
		StaticObj.m_inputPath.CreateVposList ();
		StaticObj.m_inputPath.SetCourseLength ();
		StaticObj.m_inputPath.CreateRailData ();
		StaticObj.m_inputPath.InitBank ();
		StaticObj.m_inputPath.CreateHeightList ();
		StaticObj.m_inputPath.SetAutoCliff ();
	}

	private void CalcCrowdCount () {
		iCrowdCount = 0;
		if (dataRail == null) {
			return;
		}
		int[] iKeys = StaticObj.m_inputPath.GetItemKeys ();
		foreach (var i in iKeys) {
			DecoObj? item = StaticObj.m_inputPath.GetItem (i);
			DecoObj item2 = (DecoObj)item;
			iCrowdCount += dataRail.GetCrowdCount (item2.m_decoRailType);
		}
	}
	
	
	void StartPhoto () {
	}
	
	public void InitPhoto () {
	}
	
	public bool ReadTexture (string pickedImage, bool isLayout) {
		if (File.Exists (pickedImage) == false) {
			return false;
		}
		byte[] bytes = null;
		try {
			int iSizeX = SingletonMonoBehaviour<CompanionPlugin>.Instance.GetImageWidth(pickedImage);
			int iSizeY = SingletonMonoBehaviour<CompanionPlugin>.Instance.GetImageHeight(pickedImage);
			if (iSizeX > 2048 || iSizeY > 2048) {
				StaticObj.m_dialogManager.Open (DialogManager.DialogMode.OK, Localization.Get ("ERROR"), Localization.Get ("ERROR_TOO_LARGE_IMAGE"), null);
				return false;
			}
			if (iSizeX <= 0 || iSizeY <= 0) {
				return false;
			}
			if (isLayout == false) {
				strPhotoName = pickedImage;
			}

			goPanel = GameObject.Find ("UI Root TrackEditor/Panel");
			goPhotoBase = GameObject.Find ("/UI Root TrackEditor/Panel/Container");
			goBgCamera = GameObject.Find ("UI Root TrackEditor/Panel/Container/Container");
			if (goBgCamera) {
				UITexture tex = goBgCamera.transform.FindChild ("Photo").GetComponent<UITexture>();
				if (tex) {
					if (tex.mainTexture != null) {
						DestroyImmediate (tex.mainTexture, true);
						tex.mainTexture = null;
					}

					Resources.UnloadUnusedAssets ();
					System.GC.Collect ();
					bytes = new byte[iSizeX * iSizeY * 4 * 2];//will not apply
					bytes = null;

					System.GC.Collect();
					Texture2D pictureTexture = null;
					if (Application.platform == RuntimePlatform.IPhonePlayer) {
						byte[] resizedBytes = File.ReadAllBytes(pickedImage);
						pictureTexture = new Texture2D(0, 0, TextureFormat.ARGB32, false);
						pictureTexture.LoadImage (resizedBytes);
					}
					else {
						WWW imgHandle = new WWW ("file://" + pickedImage);
						pictureTexture = imgHandle.texture;
					}
					pictureTexture.Apply(false, true);

					if(pictureTexture.width > 2048
					   || pictureTexture.height > 2048) {
						Destroy (pictureTexture);
						Resources.UnloadUnusedAssets();
						System.GC.Collect();
						isPhotoReady = false;
						strPhotoName = string.Empty;
						goBgCamera.SetActive(false);
						goPhotoContainer.SetActive (false);
						if (btnPhotoControl) {
							btnPhotoControl.func.SetText (Localization.Get ("HEADMENU_PHOTO_OFF"));
							btnPhotoControl.UpdateTogglePhoto (strPhotoName != string.Empty, isPhotoReady);
						}
						StaticObj.m_dialogManager.Open (DialogManager.DialogMode.OK, Localization.Get ("ERROR"), Localization.Get ("ERROR_TOO_LARGE_IMAGE"), null);
						return false;
					}
					
					iPhotoSizeX = pictureTexture.width;
					iPhotoSizeY = pictureTexture.height;
					tex.mainTexture = pictureTexture;
					UIWidget texSize = 
						(goBgCamera.transform.FindChild ("Photo").GetComponent("UIWidget") as UIWidget);
					texSize.height = iPhotoSizeY;
					texSize.width = iPhotoSizeX;
					UITexture uiTex = goBgCamera.transform.FindChild ("Photo").GetComponent<UITexture>();
					uiTex.alpha = 0.5f;
					
					isPhotoReady = true;
					goBgCamera.SetActive (isPhotoReady);
					
					MoveHeight(true);
					float wScale = 1f / goPhotoBase.transform.localScale.x;
					goBgCamera.transform.localPosition = new Vector3(0f, 0f, 0f);
					goBgCamera.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
					goBgCamera.transform.localScale = new Vector3 (wScale, wScale, 1f);
					if (vLoadPath_Scale.x == 0) {
						vLoadPath_Pos = goBgCamera.transform.localPosition;
						vLaodPath_Angle = goBgCamera.transform.localEulerAngles;
						vLoadPath_Scale = goBgCamera.transform.localScale;
					}
					goPhotoContainer.SetActive(true);
					if (btnPhotoControl) {
						btnPhotoControl.UpdateTogglePhoto (strPhotoName != string.Empty, isPhotoReady);
					}
					if (ucamera) {
						ucamera.UpdateTogglePhoto (strPhotoName != string.Empty, isPhotoReady);
					}
					inputedCameraName = false;
					return true;
				}
			}
		}
		catch (OutOfMemoryException) {
			isPhotoReady = false;
			strPhotoName = string.Empty;
			goBgCamera.SetActive(false);
			goPhotoContainer.SetActive (false);
			if (btnPhotoControl) {
				btnPhotoControl.func.SetText (Localization.Get ("HEADMENU_PHOTO_OFF"));
				btnPhotoControl.UpdateTogglePhoto (strPhotoName != string.Empty, isPhotoReady);
			}
			StaticObj.m_dialogManager.Open (DialogManager.DialogMode.OK, Localization.Get ("ERROR"), 
			                                string.Format (Localization.Get ("ERROR_UNKNOWN"), "System.OutOfMemoryException"), null);
		}
		finally {
			if (bytes != null) {
				bytes = null;
				System.GC.Collect();
			}
		}
		return false;
	}
}
