/*
 * Provides a control point handle at a joint of the input path, paired with a rotate sprite.
 * IsTouched picks whichever part is nearer the tap and records it in m_IsRotate. Selected then
 * puts StaticObj into rotate or move mode and copies the affected segments into
 * StaticObj.m_modifyPath. Dragging either moves the joint or turns the segment angles at it; both
 * rewrite the affected segments from StaticObj.m_inputPath and store them back into m_modifyPath
 * by list position. A first move drag can snap onto the first segment's start to close a loop, and
 * DragHomeStraight moves the point inside reduced map bounds without touching the road.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorvaren
{
	public class ControlPointSprite : SpriteBase
	{
		private const float	CP_RADIUS_ADJUST = 3.0f;

		private GameObject	m_rotateParent;
		private UISprite	m_UISpriteRotate;			//Curveを回転出来るUISpriteを格納したObject.
		private GameObject	m_moveOn;
		private GameObject	m_rotateOn;

		/// <summary>
		/// Segment with this index ends at this point, and the segment with the next index begins
		/// at it.
		/// </summary>
		private int			m_pathSegmentIndex; 		// 修正するパスセグメントの id

		/// <summary>
		/// Whether the rotate sprite is shown and hit-tested; Enabled restores the sprite to this
		/// value.
		/// </summary>
		private bool		m_isFlip;					//回転Sprite表示切替え.
		/// <summary>
		/// Angle in radians that Rotate uses and that IsTouched uses to place the rotate sprite.
		/// </summary>
		private double		m_angle;
		private bool		m_isCreated;				//描画情報を作ったかどうか.
		private bool		m_IsLoop;
		/// <summary>
		/// False until the first rotate drag after Selected; that first drag fixes the pivot and
		/// the reference angle.
		/// </summary>
		private bool		m_isRotated;				//回転ドラッグを開始したかどうか.
		/// <summary>
		/// Sets both the distance of the rotate sprite from the point and its hit-test offset.
		/// </summary>
		private double		m_typeSize;
		private double		m_rotateOffsetAngle;		//回転させるにあたって掴んだ点から中心点への向き.
		private double		m_touchOffsetAngle;			//現在のタッチ位置の中心点からの向き.
		/// <summary>
		/// Set by IsTouched to true when the rotate sprite was the nearer part; Selected and Drag
		/// read it afterwards.
		/// </summary>
		private bool		m_IsRotate;
		
		/// <summary>
		/// Pivot of the current rotate drag in device coordinates, captured once per selection.
		/// </summary>
		private MapVector2	m_restrictPos = new MapVector2();
		
		/// <summary>
		/// 回転位置セット.
		/// </summary>
		public double SetRotate {
			set {
				m_angle = (double)value;
			}
		}

		/// <summary>
		/// 回転位置をセットしてSpriteの向きも更新する.
		/// </summary>
		public void UpdateAngle(double angle) {
			m_angle = angle;
			Rotate(m_angle);
		}

		/// <summary>
		/// ループになっているかを知らせる
		/// </summary>
		public bool IsLoop() {
			return m_IsLoop;
		}
		
		/**
         *	Awake. Script起動直後の初期化を行う.<br>
         */
		protected override void Awake() {
			base.Awake();
			m_UISprite.depth = 1000;
			
			// Children named Rotate, Rotate/RotateOn and MoveOn are expected; both indicator
			// children start hidden.
			m_rotateParent= this.gameObject.transform.FindChild("Rotate").gameObject;
			if (m_rotateParent) {
				m_UISpriteRotate = m_rotateParent.GetComponent("UISprite") as UISprite;
				m_UISpriteRotate.depth = 1000;
			}

			m_rotateOn = (GameObject)this.gameObject.transform.FindChild("Rotate/RotateOn").gameObject;
			m_rotateOn.SetActive(false);
			m_moveOn = (GameObject)this.gameObject.transform.FindChild("MoveOn").gameObject;
			m_moveOn.SetActive(false);
		}

		/// <summary>
		/// Control Pointの初期化
		/// </summary>
		/// <param name="segmentIndex">Segment番号 .CreateInfo.csのPathData.File内でのSegmentの順番</param>
		/// <param name="posX">X Pos</param>
		/// <param name="posY">Y Pos</param>
		/// <param name="spriteRectX">規定値が0。大きくするとSpriteを全体的に大きくする</param>
		/// <param name="spriteRectY">規定値が0。大きくするとSpriteを全体的に大きくする</param>
		/// <param name="typeSize">InputPathDataのSegmentのtypeSize値。Spriteを回転させる表示位置決定に使う</param>
		/// <param name="isEnable">回転Spriteの表示状態.Trueで表示</param>
		/// <param name="isRotateQuad">SEGMENT用に用意する回転角度計算用の値</param>
		public void Init(int segmentIndex, double posX, double posY, double spriteRectX, double spriteRectY, double typeSize, bool isEnable, double isRotateQuad) {
			base.Init(posX, posY, spriteRectX, spriteRectY);
			
			m_pathSegmentIndex = segmentIndex;
      		m_isFlip = isEnable;
  			m_angle = isRotateQuad;
			m_typeSize = typeSize;
			// Uses m_spriteRectSize as left by base.Init, so base.Init must run first.
			m_UISpriteRotate.SetRect(0, 0, (float)m_spriteRectSize.x, (float)m_spriteRectSize.y);
	
			m_rotateParent.transform.localPosition = new Vector3(0, (float)MapVector2.GetSpriteLocalPosition(typeSize), 0);
			m_UISpriteRotate.enabled = isEnable;

			//Rotate Face.ControlPointの回転方向(裏に移動するらその場回転と中心点移動で点の動きが違う).
			switch(StaticObj.m_isFlipCP){
				case 1:
					m_rotateParent.transform.localEulerAngles = new Vector3(0, 0, -90);
					m_rotateParent.transform.localPosition = new Vector3((float)MapVector2.GetSpriteLocalPosition(typeSize), 0, 0);
					break;
				case 2:
					m_rotateParent.transform.localEulerAngles = new Vector3(0, 0, 180);
					m_rotateParent.transform.localPosition = new Vector3(0, -(float)MapVector2.GetSpriteLocalPosition(typeSize), 0);
					break;
				case 3:
					m_rotateParent.transform.localEulerAngles = new Vector3(0, 0, 90);
					m_rotateParent.transform.localPosition = new Vector3(-(float)MapVector2.GetSpriteLocalPosition(typeSize), 0, 0);
					break;
				case 0:
				default:
					m_rotateParent.transform.localEulerAngles = new Vector3(0, 0, 0);
					m_rotateParent.transform.localPosition = new Vector3(0, (float)MapVector2.GetSpriteLocalPosition(typeSize), 0);
					break;
			}

			Rotate(m_angle);
		}
		
		/**
         *	Sprite回転do.	マップの角度ではなく、指の方向.
         */
		public override void Rotate(double angle) {
			// Radians to degrees, then z = 270 - degrees; for example angle 0 gives 270 and π/2
			// gives 180. MoveOn gets the negated value so that it cancels the parent's rotation.
			float angle2 = (float)(angle * 180.0f / System.Math.PI);
			this.gameObject.transform.localEulerAngles = new Vector3(0, 0, -angle2 + 90.0f + 180);
			m_moveOn.transform.localEulerAngles        = new Vector3(0, 0, -(-angle2 + 90.0f + 180));		//親の回転を打ち消す.
		}
		
		/// <summary>
		/// m_isRotateを返却する FUNC
		/// </summary>
		public bool GetIsRotate {
			get {
				return m_IsRotate;
			}
		}

		/// <summary>
		/// m_enabledをTrueに戻して有効にする.
		/// </summary>
		public void Enabled() {
			m_UISprite.enabled = true;
			m_UISpriteRotate.enabled = m_isFlip;
		}

		/// <summary>
		/// m_enabledをFalseにして無効にする.
		/// </summary>
		public void Disabled() {
			m_UISprite.enabled = false;
			m_UISpriteRotate.enabled = false;
		}

		/// <summary>
		/// Diffを計算して、解を返す(touch - attach)
		/// </summary>
		public double GetDiffAngle() {
			// Plain difference of two Atan2 results, not wrapped into a range.
			return m_touchOffsetAngle - m_rotateOffsetAngle;
		}
		
		/// <summary>
		/// Tap位置判定回転Spriteがある時と、ない時で距離の測り方を変え２つの内近い距離を返す
		/// </summary>
		public override bool IsTouched() {
			//Spriteが回転しない場合、とTapした地点と回転していない点の位置で判定
			//Spriteが回転する場合、とTapした地点と回転Sprite位置の Sprite中心点から Sprite距離でマップリフレクトの２つ ~ Tap地点 の距離を求め小さい値を採用.
			double diffX = m_viewPos.DeviceX - UICamera.currentTouch.pos.x;
			double diffY = m_viewPos.DeviceY - UICamera.currentTouch.pos.y;
			double length = System.Math.Sqrt(diffX * diffX + diffY * diffY);
			
			//回転Spriteがないなら.
			if (!m_isFlip) {
				m_touchLen = length;
				m_IsRotate = false;
				return (length <= m_spriteHitSize) ? true : false;
			}
			//回転したポリゴンの位置を計算しTap位置と通常と比べて近いほうを選択する.
			Point pos = Point.fromPolar(MapVector2.GetSpriteHitSize(m_typeSize), m_angle);
			switch(StaticObj.m_isFlipCP){
				case 1:
					diffX = m_viewPos.DeviceX - pos.y - UICamera.currentTouch.pos.x;
					diffY = m_viewPos.DeviceY - pos.x - UICamera.currentTouch.pos.y;
					break;
				case 2:
					diffX = m_viewPos.DeviceX - pos.x - UICamera.currentTouch.pos.x;
					diffY = m_viewPos.DeviceY + pos.y - UICamera.currentTouch.pos.y;
					break;
				case 3:
					diffX = m_viewPos.DeviceX + pos.y - UICamera.currentTouch.pos.x;
					diffY = m_viewPos.DeviceY + pos.x - UICamera.currentTouch.pos.y;
					break;
				case 0:
				default:
					diffX = m_viewPos.DeviceX + pos.x - UICamera.currentTouch.pos.x;
					diffY = m_viewPos.DeviceY - pos.y - UICamera.currentTouch.pos.y;
					break;
			}
			double tmplength = System.Math.Sqrt(diffX * diffX + diffY * diffY);
			// The nearer part wins and sets m_IsRotate even when neither part is within
			// m_spriteHitSize.
			if (tmplength < length) {
				m_touchLen = tmplength;
				m_IsRotate = true;
				return (tmplength <= m_spriteHitSize) ? true : false;
			} else {
				m_touchLen = length;
				m_IsRotate = false;
				return (length <= m_spriteHitSize) ? true : false;
			}
		}

		/**
         *	Selected.
         */
		public override void Selected() {
			m_isCreated = false;

			base.Selected();

			// The mode follows the part chosen by the IsTouched call before selection; m_isRotated
			// is cleared so the next rotate drag captures a new pivot.
			if (GetIsRotate) {
				StaticObj.ToRotateMode();
				m_isRotated = false;
				m_rotateOn.SetActive(true);
			} else {
				StaticObj.ToMoveMode();
				m_moveOn.SetActive(true);
			}
			CreateRoad();
		}

		/**
         *	Deselected.
         */
		public override void Deselected() {
			m_isCreated = false;

			base.Deselected();

			m_moveOn.SetActive(false);
			m_rotateOn.SetActive(false);

			StaticObj.ToNothingMode();
		}

		/**
         *	Drag.
         */
		public void Drag(bool isFirst) {
			// On the first rotate sample the touch angle equals the reference angle, so the first
			// RotateRoad applies no turn.
			if (GetIsRotate) {
				if (!m_isRotated) {
					m_isRotated = true;
					m_restrictPos.SetRootPos(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y);
					m_rotateOffsetAngle = System.Math.Atan2(UICamera.currentTouch.pos.y - m_restrictPos.DeviceY, UICamera.currentTouch.pos.x - m_restrictPos.DeviceX);
					m_touchOffsetAngle = m_rotateOffsetAngle;
				} else {
					m_touchOffsetAngle = System.Math.Atan2(UICamera.currentTouch.pos.y - m_restrictPos.DeviceY, UICamera.currentTouch.pos.x - m_restrictPos.DeviceX);
				}

				RotateRoad();
			} else {
				base.Drag();
				// Only drags flagged isFirst check for a loop snap; the other move drags go
				// straight to MoveRoad.
				if (isFirst) {
					// 最初のSegmentの始点に近ければ、始点に吸着してループを閉じる
					System.Nullable<Segment> first;
					first = StaticObj.m_inputPath.GetSegment(0);
					double dx = first.Value.beginPos.x - GetMapX();
					double dy = first.Value.beginPos.y - GetMapY();
					double dist = System.Math.Sqrt(dx*dx + dy*dy);
					double len = MapVector2.GetMapLength(0.1); 
					if (dist < len) {
						double lastX, lastY, lastAngle;
						// The closing curve starts where the second-to-last segment ends, uses the
						// last segment's tightness, and lists the last segment's index in
						// m_idList, so it replaces that segment in the preview.
						StaticObj.m_inputPath.Get1BeforePos(out lastX, out lastY);
						StaticObj.m_inputPath.Get1BeforeAngle(out lastAngle);

						StaticObj.m_modifyPath.Clear();
						StaticObj.m_modifyPath.SetCurve(lastX, lastY, lastAngle, first.Value.beginPos.x, first.Value.beginPos.y, first.Value.beginAngle, StaticObj.m_inputPath.GetLastTight());

						StaticObj.m_idList      = new List<int>();
						StaticObj.m_idList.Add(StaticObj.m_inputPath.m_numSegment - 1);
						MapVector2 pos = new MapVector2();
						pos.SetMapPos(first.Value.beginPos.x, first.Value.beginPos.y);
						this.gameObject.transform.localPosition = new Vector3((float)pos.RootX, (float)pos.RootY, 0);
					  
						// Clearing m_isCreated makes the next MoveRoad rebuild the preview from
						// the affected segments.
						m_isCreated = false;
						m_IsLoop = true;
						Rotate(first.Value.beginAngle);
					} else {
						MoveRoad();
						m_IsLoop = false;
						Rotate(m_angle);
					}
				} else {
					MoveRoad();
				}
			}
		}

		/// <summary>
		/// Homeと接続しているStraightを動かす為のメソッド
		/// </summary>
		public void DragHomeStraight() {
			// Here a rotate drag only records angles and does not call RotateRoad.
			if (GetIsRotate) {
				if (!m_isRotated) {
					m_isRotated = true;
					m_restrictPos.SetRootPos(this.gameObject.transform.localPosition.x, this.gameObject.transform.localPosition.y);
					m_rotateOffsetAngle = System.Math.Atan2(UICamera.currentTouch.pos.y - m_restrictPos.DeviceY, UICamera.currentTouch.pos.x - m_restrictPos.DeviceX);
					m_touchOffsetAngle = m_rotateOffsetAngle;
				} else {
					m_touchOffsetAngle = System.Math.Atan2(UICamera.currentTouch.pos.y - m_restrictPos.DeviceY, UICamera.currentTouch.pos.x - m_restrictPos.DeviceX);
				}
			} else {
				base.Drag();

				//Restrict.
				double posX  = GetMapX();
				double posY  = GetMapY();
				// Keeps the point within ±(size - home straight length - 100) / 2; for example a
				// map width of 1000 and a length of 200 give ±350 on X.
				double limitW = (StaticObj.m_mapWidth  - StaticObj.m_homeStraightLength - 100) * 0.5; 
				double limitW2 = -limitW;
				double limitH = (StaticObj.m_mapHeight - StaticObj.m_homeStraightLength - 100) * 0.5;
				double limitH2 = -limitH;
				
				if (posX < limitW2) {
					posX = limitW2;
				} else if (posX > limitW) {
					posX = limitW;
				}
				if (posY < limitH2) {
					posY = limitH2;
				} else if (posY > limitH) {
					posY = limitH;
				}
				
				m_viewPos.SetMapPos(posX, posY);
				this.gameObject.transform.localPosition = new Vector3((float)m_viewPos.RootX, (float)m_viewPos.RootY, 0);
			}
		}

		/**
         *	Road Create.
         */
		private void CreateRoad() {
			//Create Road.
			StaticObj.m_modifyPath.Clear();
			
			// Replaces StaticObj.m_idList with the affected ids and copies each existing segment
			// in that order. m_isCreated becomes true once any segment is copied.
			StaticObj.m_inputPath.FindAffectedSegments(m_pathSegmentIndex, out StaticObj.m_idList);
			foreach (int i in StaticObj.m_idList) {
				System.Nullable<Segment> segment;
				segment = StaticObj.m_inputPath.GetSegment(i);
				if (segment.HasValue) {
					StaticObj.m_modifyPath.SetBySegment(segment.Value);
					m_isCreated = true;
				}
			}
		}
  
		/**
         *	Road Modify.
         */
		private void MoveRoad() {
			if (!m_isCreated) {
				CreateRoad();
				return;
			}
			
			// パスを新しく作る
			List<int> ids;
			// Starts each call from the unmodified input path, so every drag computes the full
			// change rather than adding to the previous preview.
			StaticObj.m_inputPath.FindAffectedSegments(m_pathSegmentIndex, out ids);
			List<Segment> segments = new List<Segment>();

			// この制御点の影響を受けるセグメントの端を修正する
			foreach (int id in ids) {
				System.Nullable<Segment> segment;
				segment = StaticObj.m_inputPath.GetSegment(id);

				if (segment.HasValue) {
					Segment changedSegment = segment.Value;
					// 移動した制御点の影響を受けるセグメントの端を修正する
					if (id == m_pathSegmentIndex) {	// 自制御点が終点になる場合
						// Moving an end of a straight (not IsCurve) sets both of its angles to the
						// begin→end direction; for example (0,0)→(3,3) gives π/4. Curves keep
						// their angles.
						changedSegment.endPos.Set(GetMapX(), GetMapY());
						// 直線でなかったら傾きを変える
						if (!changedSegment.IsCurve) {
							double newEndAngle = System.Math.Atan2(changedSegment.endPos.y - changedSegment.beginPos.y, changedSegment.endPos.x - changedSegment.beginPos.x);
							changedSegment.beginAngle = newEndAngle;
							changedSegment.endAngle   = newEndAngle;
							Rotate(newEndAngle);
						}
					} else if (id == m_pathSegmentIndex + 1) {	// 自制御点が始点になる場合
						changedSegment.beginPos.Set(GetMapX(), GetMapY());
						// 直線でなかったら傾きを変える
						if (!changedSegment.IsCurve) {
							double newBeginAngle = System.Math.Atan2(changedSegment.endPos.y - changedSegment.beginPos.y, changedSegment.endPos.x - changedSegment.beginPos.x);
							changedSegment.beginAngle = newBeginAngle;
							changedSegment.endAngle   = newBeginAngle;
							Rotate(newBeginAngle);
						}
					}
					segments.Add(changedSegment);
				}
			}

			//Segment Eeach.
			for (int i = 0; i < segments.Count; ++i) {
				if (!segments[i].IsCurve) {
					// avoid wrong gap.
					int before = i - 1;
					if (before >= 0) {
						Segment tmp  = segments[before];
						tmp.endAngle = segments[i].beginAngle;
						segments[before] = tmp;
					}
	              
					int next = i + 1;
					if (next < segments.Count) {
						Segment tmp     = segments[next];
						tmp.beginAngle  = segments[i].endAngle;
						segments[next] = tmp;
					}
				}
			}

			// パスの修正を行う
			for (int i = 0; i < segments.Count; ++i) {
				// The index is the position in this list, which matches the order of CreateRoad
				// only while the same ids have values.
				StaticObj.m_modifyPath.ModifyBySegment(i, segments[i]);
			}
		}

		/**
         *	Road Rotate.
         */
		private void RotateRoad() {
			if (!m_isCreated) {
				CreateRoad();
				return;
			}

			// パスを新しく作る
			List<int> ids;
			StaticObj.m_inputPath.FindAffectedSegments(m_pathSegmentIndex, out ids);
			List<Segment> segments = new List<Segment>();

			// この制御点の影響を受けるセグメントの端を修正する
			foreach (int id in ids) {
				System.Nullable<Segment> segment;
				segment = StaticObj.m_inputPath.GetSegment(id);
				
				if (segment.HasValue) {
					Segment changedSegment = segment.Value;
					// 傾きを変更する
					if (id == m_pathSegmentIndex) {		// 自制御点が終点になる場合
						// Each call subtracts the whole turn since the grab from the input angles;
						// for example a grab at 0 with the touch now at π/6 lowers the angle by
						// π/6.
						changedSegment.endAngle -= m_touchOffsetAngle - m_rotateOffsetAngle;
						Rotate(changedSegment.endAngle);
					} else if (id == m_pathSegmentIndex + 1) {	// 自制御点が始点になる場合
						changedSegment.beginAngle -= m_touchOffsetAngle - m_rotateOffsetAngle;
					}
					segments.Add(changedSegment);
				}
			}
			
			// パスの修正を行う
			for (int i = 0; i < segments.Count; ++i) {
				StaticObj.m_modifyPath.ModifyBySegment(i, segments[i]);
			}
		}
	}
}
