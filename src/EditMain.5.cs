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
	// Layout screen touches: the blocking timer, the pinch and long-press timers (-1 stopped),
	// the pivot and background drag positions, the touched segment and the sprites to rotate.
	float fftCalc = -1f;
	float fTriggerResetBG = -1f;
	float fTriggerUndoBG = -1f;
	MapVector2 av2CenterPivot = new MapVector2();
	MapVector2 av2CenterBG = new MapVector2();
	int iTouchedSegmentIndex;
	System.Collections.Generic.List<ControlPointSprite> listSpriteToRotate = new System.Collections.Generic.List<ControlPointSprite>();
	// The background photo: its file, the panel, the scaled container, the picture size and the
	// placement loaded with the course.
	string strPhotoName = string.Empty;
	GameObject goPanel;
	GameObject goPhotoBase;
	int iPhotoSizeX;
	int iPhotoSizeY;
	bool inputedCameraName;
	Vector3 vLoadPath_Pos;
	Vector3 vLaodPath_Angle;
	Vector3 vLoadPath_Scale;
	// The deflated course sent on upload, the audience on the course, the undo/redo buttons and
	// the map guide's button delegate.
	byte[] bytesImage;
	int iCrowdCount;
	UIWidget undoBtn;
	UIWidget redoBtn;
	EventDelegate uiEventListenerSignup;
	// The information labels of the editor screen.
	GameObject goCourseName;
	UILabel labelCourseName;
	GameObject goSceneryName;
	UILabel uilabelSceneryName;
	GameObject goCourseLength;
	UILabel uilabelCourseLength;
	GameObject goCourseRemains;
	UILabel uilabelCourseRemains;
	GameObject goCornerCount;
	UILabel uilabelCornerCount;
	GameObject goRoadLength;
	UILabel uilabelRoadWidth;

	void OnPressLayout(bool pressed)
	{
		if (fftCalc >= 0f) return;
		if (pressed == true) {//pressed
			if (m_itemCursorBeforeX == -1000) {//first touch
				if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == -2 || UICamera.currentTouchID == 0) {//mouse Left Clicked or Touch
					m_itemCursorBeforeX = UICamera.currentTouchID;//first touch
					fTriggerUndoBG = 0f;
					fTriggerResetBG = 0f;
					av2CenterPivot.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
					av2CenterBG.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);

					double fFromPathRatio = 0;

					if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode || UICamera.currentTouchID == (-2) || StaticObj.m_browseView) {
						m_map.Select1st();
					}
					else if (StaticObj.m_saloonMode == false
					         && m_addSprite.IsTouched()) {
						m_addSprite.Selected();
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
					else if (ey && m_controlPointManager.IsTouched()) {
						m_controlPointManager.Selected();
						DrawModify(false);
						EnableRoadOutline();
					}
					else {
						if (ey) {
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
						m_map.Select1st();
					}
				}
			} else if (m_itemCursorBeforeZ == -1000) {//second touch
				m_itemCursorBeforeZ = UICamera.currentTouchID;
				if (StaticObj.IsMapScrollMode || StaticObj.IsMapZoomMode) {
					m_map.Select2nd();
				}
				else if (fTriggerResetBG >= 0f
				         && fTriggerResetBG <= 0.1) {
					m_addSprite.Deselected();
					DrawAddLine();
					StaticObj.m_modifyPath.Clear();
					listSpriteToRotate.Clear();
					m_controlPointManager.Deselected();
					m_map.Select1st(ref av2CenterBG);
					m_map.Select2nd();
					DisableRoadOutline();
				}
				fTriggerResetBG = -1f;
			} else {//touch more than 3
				touchMore3rd();
			}
		} else if (UICamera.currentTouchID == m_itemCursorBeforeX) {// released touch #0
			m_itemCursorBeforeX = -1000;
			fTriggerUndoBG = -1f;
			fTriggerResetBG = -1f;
			if (StaticObj.IsAddMode == true) {
				if (m_addSprite.IsDragging == true) {
					NoticeMessage.NoticeType noticeFlag = StaticObj.m_modifyPath.HitCheck();
					if(noticeFlag == NoticeMessage.NoticeType.EMPTY) {
						double lDeviceX = m_addSprite.GetDeviceX();
						double lDeviceY = m_addSprite.GetDeviceY();
						//different from camera-capture
						if(UICamera.currentTouch.current.name == "EditMain") {
							if(lDeviceX > 0) {//to left is not touch
								if(lDeviceX < NGUITools.screenSize.x) {
									if(lDeviceY > 0) {//under is not touch
										if(lDeviceY < NGUITools.screenSize.y) {
											//under LayoutEditButton
											
											if(m_addSprite.IsLoop() == true) {
												StaticObj.ToNothingMode();
												ButtonLayoutCourseEnd(false);
											}
											else {
												if(m_addSprite.IsCurve() == false) {
													StaticObj.m_undoLayout.SetStraight(
															m_addSprite.GetLastMapX(), 
															m_addSprite.GetLastMapY(),
															false
													);
												}
												else {
													StaticObj.m_undoLayout.SetCurve(
															m_addSprite.GetLastMapX(),
															m_addSprite.GetLastMapY()
													);
												}
											}
											if(m_addSprite.IsCurve() == false) {
												ChangeCurveMode();//default is curve
											}
										}
									}
								}
							}
						}
					}
					m_addSprite.Deselected();
					StaticObj.m_modifyPath.Clear();
					listSpriteToRotate.Clear();
					SetAddSprite();
				}
			}
			else if (StaticObj.IsMoveMode == true
			|| StaticObj.IsRotateMode == true) {//select again
				if (m_controlPointManager.IsMoving == true) {
					NoticeMessage.NoticeType noticeFlag = StaticObj.m_modifyPath.HitCheck();
					if(noticeFlag == NoticeMessage.NoticeType.EMPTY) {//
						bool applied = false;
						double lDeviceX = m_controlPointManager.GetDeviceX();
						double lDeviceY = m_controlPointManager.GetDeviceY();
						if(UICamera.currentTouch.current.name == "EditMain") {
							if(lDeviceX > 0) {//to left is not touch
								if(lDeviceX < NGUITools.screenSize.x) {
									if(lDeviceY > 0) {//under is not touch
										if(lDeviceY < NGUITools.screenSize.y) {
											//under LayoutEditButton
											if(m_controlPointManager.IsTouchRotate()) {
												StaticObj.m_undoLayout.ModifyRotate(
														m_controlPointManager.GetSegmentIndex(), m_controlPointManager.GetDiffAngle());
											}
											else if(m_controlPointManager.IsLoop()) {
												StaticObj.ToNothingMode();
												//erase last index
												StaticObj.m_undoLayout.Delete(
												StaticObj.m_inputPath.m_numSegment - 1);
												ButtonLayoutCourseEnd(StaticObj.m_inputPath.GetLastTight());//restore Aspect
											}
											else {
												StaticObj.m_undoLayout.ModifyMove(
														m_controlPointManager.GetSegmentIndex(), 
														m_controlPointManager.GetNewX(), m_controlPointManager.GetNewY());
											}
											applied = true;
										}
									}
								}
							}
						}
						
						//rollback
						if(applied == false) {
							m_controlPointManager.CreateSprite(ref StaticObj.m_inputPath);
							MoveSprite();
						}
					}
					else {
						m_controlPointManager.CreateSprite(ref StaticObj.m_inputPath);
						MoveSprite();
					}
				}
				m_controlPointManager.Deselected();
				StaticObj.m_modifyPath.Clear();
				listSpriteToRotate.Clear();
			}
			else if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {
				deselect1stInScrollMode();
			}
			else if (StaticObj.IsSegmentMode == true) {//ignore
			}
			else if (StaticObj.IsRotateMode == true
			|| StaticObj.IsMoveMode == true) {//done action
				StaticObj.m_modifyPath.Clear();
				listSpriteToRotate.Clear();
				StaticObj.ToNothingMode();
			}
			DrawCourseLength(false);
		} else if (UICamera.currentTouchID == m_itemCursorBeforeZ) {// released touch #1
			m_itemCursorBeforeZ = -1000;
			if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {
				deselect2ndInScrollMode();
			}
		} else if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {
			deselectInScrollMode();
		}
		if(m_itemCursorBeforeX == -1000 && m_itemCursorBeforeZ == -1000) {// all released touch
			StaticObj.ToNothingMode();//clear for sure
			DisableRoadOutline();
		}
	}

	void touchMore3rd () {
		if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {
			Vector2 touchPos = new Vector2(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			float fDistFromTouch = m_map.get1st2ndDistance();
			float temp1st = m_map.calc1stPosDistance(touchPos);
			float temp2nd = m_map.calc2ndPosDistance(touchPos);
			if (fDistFromTouch < temp1st && temp2nd < temp1st) {
				m_itemCursorBeforeZ = UICamera.currentTouchID;
				m_map.Select2nd();
			}
			if (fDistFromTouch < temp2nd && temp1st < temp2nd) {
				m_itemCursorBeforeX = UICamera.currentTouchID;
				m_map.Select1st();
			}
		}
	}

	void deselectInScrollMode() {
	}

	void deselect1stInScrollMode() {
		if (UICamera.CountInputSources() > 2) {
			int searchId = searchLongestDistanceTouchID(1);
			if (searchId >= 0) {
				m_map.Select1st(UICamera.GetTouch(searchId).pos, true);
				m_itemCursorBeforeX = searchId;
			}
		}else if (UICamera.CountInputSources() == 2) {
			m_map.CopyFrom2ndTo1st();
			m_map.Deselect2nd();
			m_itemCursorBeforeX = m_itemCursorBeforeZ;
			m_itemCursorBeforeZ = -1000;
		}
		else {
			m_map.Deselect1st ();
			m_map.Deselect2nd ();
			m_itemCursorBeforeX = -1000;
			m_itemCursorBeforeZ = -1000;
		}
	}
	
	void deselect2ndInScrollMode() {
		if (UICamera.CountInputSources() > 2) {
			int searchId = searchLongestDistanceTouchID(0);
			if (searchId >= 0) {
				m_map.Select2nd(UICamera.GetTouch(searchId).pos);
			}
			m_itemCursorBeforeZ = searchId;
		}else {
			m_map.Deselect2nd ();
		}
	}
	
	int searchLongestDistanceTouchID(int which) {
		int returnID = (-1);
		float longestDistance = 0;
		CalcDistance func;
		if (which == 0) {
			func = new CalcDistance(m_map.calc1stPosDistance);
		}else {
			func = new CalcDistance(m_map.calc2ndPosDistance);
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
		if (UICamera.currentTouchID == m_itemCursorBeforeX) {//first touch
			av2CenterBG.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			fTriggerUndoBG = (-1f);
			if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {
				m_map.updateTouchPos(m_itemCursorBeforeX, m_itemCursorBeforeZ);
				m_map.Drag1st();
				MoveBG();
			}
			else if (StaticObj.IsAddMode == true) {//add-mode
				m_addSprite.Drag();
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
			else if (StaticObj.IsMoveMode == true
			|| StaticObj.IsRotateMode == true) {//modify-mode
				m_controlPointManager.Drag();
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
		} else if (UICamera.currentTouchID == m_itemCursorBeforeZ) {//second touch
			if (StaticObj.IsMapScrollMode == true || StaticObj.IsMapZoomMode == true) {//second-touch
				m_map.updateTouchPos(m_itemCursorBeforeX, m_itemCursorBeforeZ);
				m_map.Drag2nd();
				MoveBG();
			}
		}
	}

	void SetAddSprite() {
		if (m_controlPointManager.GetControlPointCount() == 0) {
			m_addSprite.Move(0.0d, 0.0d);
		}
		else {
			m_addSprite.UpdatePos();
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

			if (dataRaw.savedPhotoComment != string.Empty) {
				strPhotoName = dataRaw.savedPhotoComment;
				vLoadPath_Pos = dataRaw.savedCameraPos;
				vLaodPath_Angle = dataRaw.savedCameraLookAt;
				vLoadPath_Scale = dataRaw.savedCameraUp;
			}
		} catch (Exception e) {
			NGUIDebug.Log ("Load Error: " + e.Message);
			return false;
		}finally {
			if(fs != null) {
				fs.Close();
			}
		}
		StaticObj.m_sceneryIndex = dataRaw.savedSceneryIndex;
		StaticObj.m_mapHeight = dataRaw.savedStageSize;
		StaticObj.m_isLoop = dataRaw.savedIsLoop;
		StaticObj.m_startTimeOfDay = dataRaw.savedTimeOfDay;
		StaticObj.m_inputPath.m_cornerSpeedLevel = dataRaw.savedBank;
		PathData pSave = dataRaw.savedPathData;
		
		for (int i = 0; i < pSave.m_numSegment; i += 1) {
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
				m_addSprite.ToCurveMode();
				continue;
			}
			if(segL.IsCurve == true) {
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
		StaticObj.m_needSave = false;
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
			uilabelRoadWidth.text = UnitManager.getMeterIntFt (StaticObj.TrackWidth_AB);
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
			m_uploadStateQueue.Enqueue (UploadState.SIGNIN_EXEC);
		}
	}
	
	private void DeactiveMessageBox () {
	}

	private void UpdateMessageBox () {
		if (m_uploadState != UploadState.NOTHING) {
			string forward = Localization.Get ("FORWARD");
			switch (m_uploadState) {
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
			m_uploadState = UploadState.NOTHING;
		}
		if (m_uploadStateQueue.Count > 0) {
			m_uploadState = m_uploadStateQueue.Dequeue ();
		}
	}
	
	private void callBackUndo(UndoSys.CommandType type, ICommand icomm) {
		if (m_additiveSceneType != AdditiveSceneType.LAYOUT && m_additiveSceneType != AdditiveSceneType.DECORATE) {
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
			StaticObj.m_inputPath.CreateItemLineMesh (ref ࢽ, ref ࡏ, ref ࣆ, TrackColor.color, CenterColor.color);
			StaticObj.m_inputPath.CreateHitMesh (ref gx, ref ࢮ, OccupiedColor.color, StaticObj.m_isCurbMode);
			StaticObj.m_inputPath.CreateCurbLineMesh (ref gn, ref ࡄ, TrackColor.color);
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
			m_controlPointManager.CreateSprite (ref StaticObj.m_inputPath);
			MoveSprite ();
		}
		if (LayoutScript != null) {
			LayoutScript.ApplyCourseEnd ();
		}

		StaticObj.m_inputPath.CreateItemMesh (ref gh, ref gk, ItemColor.color);
		StaticObj.m_inputPath.CreateCurbMesh (ref gt, ref ࠊ, ItemColor.color);
		if (m_itemSpriteManager != null) {
			m_itemSpriteManager.CreateItemSprite (StaticObj.m_isCurbMode);
		}
		CalcCrowdCount ();
		if (m_roadInfoManager != null) {
			m_roadInfoManager.CreateLabel ();
		}
		if (m_additiveSceneType == AdditiveSceneType.DECORATE) {
			m_decoTouchInfo.SetNewInfo (false, false, 0, 0, true);
			DecorateScript.SetVpos (m_decoTouchInfo.CalcVPos ());
			MapVector2.SetViewPos (m_decoTouchInfo.uq, m_decoTouchInfo.ur);
			MoveBG ();
		}
		StaticObj.m_needSave = true;
	}
	
	private void CalcLayout () {
		UnityEngine.Random.seed = StaticObj.m_randSeed;
		StaticObj.m_inputPath.CreateVposList ();
		StaticObj.m_inputPath.SetCourseLength ();
		StaticObj.m_startPos = StaticObj.m_isLoop ? StaticObj.m_loopStartOffset : StaticObj.m_oneWayDummyLength + StaticObj.m_oneWayStartOffset;
		StaticObj.m_oneWayGoalPos = StaticObj.m_inputPath.CourseTotalLength - StaticObj.m_oneWayGoalLength + StaticObj.m_oneWayGoalOffset;
		StaticObj.m_inputPath.CreateRailData ();
		StaticObj.m_inputPath.InitBank ();
		StaticObj.m_inputPath.CreateHeightList ();
		StaticObj.m_inputPath.SetAutoCliff ();
	}

	private void CalcCrowdCount () {
		iCrowdCount = 0;
		if (m_selectItemManager == null) {
			return;
		}
		int[] iKeys = StaticObj.m_inputPath.GetItemKeys ();
		foreach (var i in iKeys) {
			DecoObj? item = StaticObj.m_inputPath.GetItem (i);
			DecoObj item2 = (DecoObj)item;
			iCrowdCount += m_selectItemManager.GetCrowdCount (item2.m_decoRailType);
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
			ࠄ = GameObject.Find ("UI Root TrackEditor/Panel/Container/Container");
			if (ࠄ) {
				UITexture tex = ࠄ.transform.FindChild ("Photo").GetComponent<UITexture>();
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
						// The texture is ready only once the loader is done; the loader is then released.
						using (WWW imgHandle = new WWW ("file://" + pickedImage)) {
							while (!imgHandle.isDone) { }
							pictureTexture = imgHandle.texture;
						}
					}
					pictureTexture.Apply(false, true);

					if(pictureTexture.width > 2048
					   || pictureTexture.height > 2048) {
						Destroy (pictureTexture);
						Resources.UnloadUnusedAssets();
						System.GC.Collect();
						hj = false;
						strPhotoName = string.Empty;
						ࠄ.SetActive(false);
						goPanel.SetActive (false);
						if (LayoutScript) {
							LayoutScript.EditLayoutButton.SetText (Localization.Get ("HEADMENU_PHOTO_OFF"));
							LayoutScript.UpdateTogglePhoto (strPhotoName != string.Empty, hj);
						}
						StaticObj.m_dialogManager.Open (DialogManager.DialogMode.OK, Localization.Get ("ERROR"), Localization.Get ("ERROR_TOO_LARGE_IMAGE"), null);
						return false;
					}
					
					iPhotoSizeX = pictureTexture.width;
					iPhotoSizeY = pictureTexture.height;
					tex.mainTexture = pictureTexture;
					UIWidget texSize = 
						(ࠄ.transform.FindChild ("Photo").GetComponent("UIWidget") as UIWidget);
					texSize.height = iPhotoSizeY;
					texSize.width = iPhotoSizeX;
					UITexture uiTex = ࠄ.transform.FindChild ("Photo").GetComponent<UITexture>();
					uiTex.alpha = 0.5f;
					
					hj = true;
					ࠄ.SetActive (hj);
					
					MoveHeight(true);
					float wScale = 1f / goPhotoBase.transform.localScale.x;
					ࠄ.transform.localPosition = new Vector3(0f, 0f, 0f);
					ࠄ.transform.localEulerAngles = new Vector3 (0f, 0f, 0f);
					ࠄ.transform.localScale = new Vector3 (wScale, wScale, 1f);
					if (vLoadPath_Scale.x == 0) {
						vLoadPath_Pos = ࠄ.transform.localPosition;
						vLaodPath_Angle = ࠄ.transform.localEulerAngles;
						vLoadPath_Scale = ࠄ.transform.localScale;
					}
					goPanel.SetActive(true);
					if (LayoutScript) {
						LayoutScript.UpdateTogglePhoto (strPhotoName != string.Empty, hj);
					}
					if (DecorateScript) {
						DecorateScript.UpdateTogglePhoto (strPhotoName != string.Empty, hj);
					}
					inputedCameraName = false;
					return true;
				}
			}
		}
		catch (OutOfMemoryException) {
			hj = false;
			strPhotoName = string.Empty;
			ࠄ.SetActive(false);
			goPanel.SetActive (false);
			if (LayoutScript) {
				LayoutScript.EditLayoutButton.SetText (Localization.Get ("HEADMENU_PHOTO_OFF"));
				LayoutScript.UpdateTogglePhoto (strPhotoName != string.Empty, hj);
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

#if !UNITY_EDITOR && UNITY_ANDROID
// Nothing of this namespace is used here; the Android build's using at the top only needs it to
// exist.
namespace Lorvaren.CustomException { }
#endif
