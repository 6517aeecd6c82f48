/*
 * Provides a draggable add handle that extends the input path. Selecting it puts the shared
 * StaticObj into add mode and builds a preview in StaticObj.m_modifyPath from the end of
 * StaticObj.m_inputPath. Each drag moves the handle, clamped to the map and kept ahead of the
 * path's last heading by RestrictPos, and then reshapes that preview. The AddType set by the
 * To*Mode methods picks a curve or a straight preview; START and HOME build none outside the loop
 * snap. Near the first segment's start the handle snaps there and builds a closing curve, which
 * IsLoop reports, and Deselected returns StaticObj to nothing mode.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorvaren
{
	public class AddSprite : SpriteBase
	{
		public enum AddType {
			START,
			HOME,
			STRAIGHT,
			CURVE,
		};
		private const float		ADD_TOUCH_OFFSET = 3.0f;

		private GameObject		m_moveOn;
		private AddType			m_addType;
		/// <summary>
		/// Once CreateRoad has produced a preview, MoveRoad only modifies it; while this is false
		/// MoveRoad rebuilds it instead. Selected, Deselected and the loop snap reset it.
		/// </summary>
		private bool			m_isCreated;			//描画情報を作ったかどうか.
		private bool			m_IsLoop;
		/// <summary>
		/// Only Enabled() reads this flag; Disabled() hides the sprite whatever its value.
		/// </summary>
		public bool			m_enabled = true;		//有効か無効化の状態.Addが現れるかどうかのFLAG.

		/// <summary>
		/// True from Selected until Deselected; GetRoadEnabled exposes it.
		/// </summary>
		private bool			m_roadEnabled;			//作っている途中かどうか
		/// <summary>
		/// Device-space result of the latest RestrictPos call, read right after each call.
		/// </summary>
		private double			m_restrictPosX;			//制限後のPos記憶用
		private double			m_restrictPosY;			//制限後のPos記憶用
		/// <summary>
		/// Map position of the handle when the preview was last built or modified successfully; a
		/// loop snap does not update it.
		/// </summary>
		private double			m_lastMapX;
		private double			m_lastMapY;

		/// <summary>
		/// Add Startモードにする.
		/// </summary>
		public void ToStartMode() {
			m_addType = AddType.START;
		}

		/// <summary>
		/// Add Homeモードにする.
		/// </summary>
		public void ToHomeMode() {
			m_addType = AddType.HOME;
		}

		/// <summary>
		/// Add Straightモードにする.
		/// </summary>
		public void ToStraightMode() {
			m_addType = AddType.STRAIGHT;
		}

		/// <summary>
		/// Add Curveモードにする.
		/// </summary>
		public void ToCurveMode() {
			m_addType = AddType.CURVE;
		}

		public bool IsCurve() {
			return (m_addType == AddType.CURVE);
		}

		/// <summary>
		/// ループになっているかを知らせる
		/// </summary>
		public bool IsLoop() {
			return m_IsLoop;
		}

		/// <summary>
		/// m_roadEnabledの値返却FUNC.
		/// </summary>
		public bool GetRoadEnabled {
			get {
				return m_roadEnabled;
			}
		}
		
		/// <summary>
		/// 最後の座標を取得.
		/// </summary>
		public double GetLastMapX() {
			return m_lastMapX;
		}
		public double GetLastMapY() {
			return m_lastMapY;
		}

		/**
         *	Awake. Script起動直後の初期化を行う.<br>
         */
		protected override void Awake() {
			base.Awake();
			m_UISprite.alpha = 0.6f;

			// A child named MoveOn must exist; it stays hidden except while the handle is
			// selected.
			m_moveOn = this.gameObject.transform.FindChild("MoveOn").gameObject;
			m_moveOn.SetActive(false);
		}

		public override void Init(double localPosX, double localPosY, double sizeX, double sizeY) {
			base.Init(localPosX, localPosY, sizeX, sizeY);
			// Every Init resets the type to START, so callers pick another mode afterwards.
			ToStartMode();
		}
		
		/**
         *	Restrict.
         */
		private void RestrictPos(double localPosX, double localPosY) {
			// With no segments the touch passes through unchanged. Otherwise it becomes a map
			// offset from the path end in a frame whose +x is the last heading, points too far
			// back or too close in front are pushed out, and the result goes back to device
			// coordinates.
			if (StaticObj.m_inputPath.m_numSegment > 0) {
				double angle, lastX, lastY;
				StaticObj.m_inputPath.GetLastPos(out lastX, out lastY);
				StaticObj.m_inputPath.GetLastAngle(out angle);

				MapVector2 touchPos = new MapVector2();
				touchPos.SetDevicePos(localPosX, localPosY);
				double touchPosX = touchPos.MapX;
				double touchPosY = touchPos.MapY;

				Point pos_diff = new Point(touchPosX - lastX, touchPosY - lastY);
				double dir = pos_diff.angle();
				double len = pos_diff.length();

				// After this subtraction dir is measured from the car's heading rather than from
				// the map axis.
				dir -= angle;		// 向きを車の向きが x 軸正方向になるように変換

				// 向きを -π < dir <= π に正規化
				dir %= 2 * System.Math.PI;
				// C# % keeps the dividend's sign, so the remainder lies in (-2π, 2π) and one
				// correction is enough; for example 3.5π becomes 1.5π and then -0.5π.
				if (dir <= -System.Math.PI) {
					dir += 2 * System.Math.PI;
				}
				else if (dir > System.Math.PI) {
					dir -= 2 * System.Math.PI;
				}

				// 指先の位置を車body中心スプライト中心を原点とした座標(極座標)に変更
				pos_diff = Point.fromPolar(len, dir);

				// 車が後ろに動いているが、それはやりたくないのでここでは強補正をしておく
				if (pos_diff.x < 0) {
					// Points behind the path end are moved onto the sideways axis through it.
					pos_diff.x = 0;
				}

				// 車幅
				double halfCarWidth = StaticObj.WHEEL_WIDTH + 0.01;

				// Inside the band |y| <= halfCarWidth the point must be at least halfCarWidth
				// ahead; for example (0.2h, 0.5h) becomes (h, 0.5h).
				if (-halfCarWidth <= pos_diff.y && pos_diff.y <= halfCarWidth) {
					// 前進についての補正
					if (pos_diff.x < halfCarWidth) {
						pos_diff.x = halfCarWidth;
					}
				}
				else if (-halfCarWidth * 2 <= pos_diff.y && pos_diff.y <= halfCarWidth * 2) {
					// 横に動いている時の補正
					if (pos_diff.x < halfCarWidth) {
						// 車幅の半分より大きい時は静止に入っているので押し出す
						if (pos_diff.y < 0) {
							// Shifting y makes (0, -h) the origin; any point nearer than h to it
							// is scaled onto that circle, then shifted back. For example (0,
							// -1.5h) becomes (0, -0.5h), is scaled to (0, -h), and ends at (0,
							// -2h).
							pos_diff.y += halfCarWidth;
							if (pos_diff.length() < halfCarWidth) {
								pos_diff = pos_diff.normalize();
								pos_diff = pos_diff.scale(halfCarWidth);
							}
							pos_diff.y -= halfCarWidth;
						} else {
							// Mirror of the branch above, using a circle of radius h centred at
							// (0, +h).
							pos_diff.y -= halfCarWidth;
							if (pos_diff.length() < halfCarWidth) {
								pos_diff = pos_diff.normalize();
								pos_diff = pos_diff.scale(halfCarWidth);
							}
							pos_diff.y += halfCarWidth;
						}
					}
				}

				// 車の向きに合わせて回転していたのでもとに戻す
				pos_diff = pos_diff.rotate(angle);
				// Rotating back by the heading and adding the path end turns the offset into
				// absolute map coordinates.
				pos_diff.x += lastX;
				pos_diff.y += lastY;

				MapVector2 movePos = new MapVector2();
				movePos.SetMapPos(pos_diff.x, pos_diff.y);
				localPosX = movePos.DeviceX;
				localPosY = movePos.DeviceY;
			}
			// Stored in both cases, so callers read the same fields whether or not a restriction
			// applied.
			m_restrictPosX = localPosX;
  			m_restrictPosY = localPosY;
		}

		public override void Selected() {
			// Cleared before anything else so that CreateRoad below starts a fresh preview.
			m_isCreated = false;

			base.Selected();
			m_moveOn.SetActive(true);
			
			// Add mode is set before the preview is built; m_roadEnabled turns true only after
			// CreateRoad has run.
			StaticObj.ToAddMode();
			CreateRoad();
			m_roadEnabled = true;
		}
		
		public override void Deselected() {
			m_isCreated = false;

			base.Deselected();
			m_moveOn.SetActive(false);

			StaticObj.ToNothingMode();
			m_roadEnabled = false;
		}

		/**
         *	Drag.
         */
		public override void Drag() {
			// The first drag call only records the restricted touch as the drag origin; the handle
			// moves from the second call on.
			if (!m_drag) {
				// 初回ドラッグ時
				//Last位置格納.
				m_drag = true;
				RestrictPos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
				m_beginDeviceX = m_restrictPosX;
				m_beginDeviceY = m_restrictPosY;
			} else {
				// 2回目以降のドラッグの時
				double moveXDiff = UICamera.currentTouch.pos.x - m_beginDeviceX;
				double moveYDiff = UICamera.currentTouch.pos.y - m_beginDeviceY;
				double moveWorldXDiff;
				double moveWorldYDiff;
				
				// Converts the device delta from the drag origin into root units and adds it to
				// the root position held in m_rootX and m_rootY.
				MapVector2.GetRootDrag(moveXDiff, moveYDiff, out moveWorldXDiff, out moveWorldYDiff);
				m_dragRootX = m_rootX + moveWorldXDiff;
				m_dragRootY = m_rootY + moveWorldYDiff;
				
				// 2点のスクリーン位置の補正
      			double mapWidthhalf  = MapVector2.RootWidth * 0.5;
      			double mapHeighthalf = MapVector2.RootSize * 0.5;
				// Clamps into a symmetric box: X uses half of MapVector2.RootSize and Y uses half
				// of MapVector2.RootWidth.
				if (m_dragRootX > mapHeighthalf) {
					m_dragRootX = mapHeighthalf;
				}
				if (m_dragRootX < -mapHeighthalf) {
					m_dragRootX = -mapHeighthalf;
				}
				if (m_dragRootY > mapWidthhalf) {
					m_dragRootY = mapWidthhalf;
				}
				if (m_dragRootY < -mapWidthhalf) {
					m_dragRootY = -mapWidthhalf;
				}

				// Round-trips root to device, applies RestrictPos, then converts back, so the
				// shown position respects both the box and the forward restriction.
				MapVector2 touchPos = new MapVector2();
				touchPos.SetRootPos(m_dragRootX, m_dragRootY);
    			RestrictPos(touchPos.DeviceX, touchPos.DeviceY);

				touchPos.SetDevicePos(m_restrictPosX, m_restrictPosY);
    			m_dragRootX = touchPos.RootX;
    			m_dragRootY = touchPos.RootY;

				//本来は 座標 設定を UpdatePos()に任せるのだが、
				//消えたWall Liftと同様、指の座標とずれているという理由で直接処理を行う.
				m_viewPos.SetRootPos(m_dragRootX, m_dragRootY);
				this.gameObject.transform.localPosition = new Vector3((float)m_viewPos.RootX, (float)m_viewPos.RootY, 0);
			}

			// 最初のSegmentの始点に近ければ、始点に吸着してループを閉じる
			// With no segment yet there is no start to close the loop on, so the road just moves.
			System.Nullable<Segment> first = StaticObj.m_inputPath.GetSegment(0);
			double dist = double.MaxValue;
			if (first.HasValue) {
				double dx = first.Value.beginPos.x - GetMapX();
				double dy = first.Value.beginPos.y - GetMapY();
				dist = System.Math.Sqrt(dx*dx + dy*dy);
			}
			// Snapping happens when the handle is closer to the first start than the map length
			// that MapVector2.GetMapLength returns for 0.1.
			double len = MapVector2.GetMapLength(0.1); 
			if (dist < len) {
				double lastX, lastY, lastAngle;
				StaticObj.m_inputPath.GetLastPos(out lastX, out lastY);
				StaticObj.m_inputPath.GetLastAngle(out lastAngle);

				// Replaces the preview with one curve from the path end to the first segment's
				// start, ending at that segment's start angle, and sets an empty id list.
				StaticObj.m_modifyPath.Clear();
				StaticObj.m_modifyPath.SetCurve(lastX, lastY, lastAngle, first.Value.beginPos.x, first.Value.beginPos.y, first.Value.beginAngle);

				StaticObj.m_idList      = new List<int>();
				MapVector2 pos = new MapVector2();
				pos.SetMapPos(first.Value.beginPos.x, first.Value.beginPos.y);
				this.gameObject.transform.localPosition = new Vector3((float)pos.RootX, (float)pos.RootY, 0);
			  
				// Clearing m_isCreated means that once the handle leaves the snap radius, MoveRoad
				// rebuilds the normal preview through CreateRoad.
				m_isCreated = false;
				m_IsLoop = true;
			} else {
				MoveRoad();
				m_IsLoop = false;
			}
		}

		/**
         *	Road Create.
         */
		private void CreateRoad() {
			//Create Road.
 			StaticObj.m_modifyPath.Clear();
 			// A CURVE preview is one curve from the path end and its heading to the handle, with
 			// m_idList left null.
 			StaticObj.m_idList = null;
 			if (m_addType == AddType.CURVE) {
 				double lastX, lastY;
 				StaticObj.m_inputPath.GetLastPos(out lastX, out lastY);
				double lastAngle;
				StaticObj.m_inputPath.GetLastAngle(out lastAngle);
 				m_isCreated = StaticObj.m_modifyPath.SetCurve(lastX, lastY, lastAngle, GetMapX(), GetMapY());
			} else if (m_addType == AddType.STRAIGHT) {
				System.Nullable<Segment> last;
				// For STRAIGHT, the last segment is copied as a curve, its index goes into
				// m_idList, and a straight to the handle is appended. m_isCreated ends true only
				// if both steps succeed, and stays false when GetSegment has no value.
				last = StaticObj.m_inputPath.GetSegment(StaticObj.m_inputPath.m_numSegment - 1);
				if (last.HasValue) {
					m_isCreated = StaticObj.m_modifyPath.SetCurve(last.Value.beginPos.x, last.Value.beginPos.y, last.Value.beginAngle, last.Value.endPos.x, last.Value.endPos.y, last.Value.endAngle);
					StaticObj.m_idList = new List<int>();
					StaticObj.m_idList.Add(StaticObj.m_inputPath.m_numSegment - 1);
				  
					if (m_isCreated) {
						m_isCreated = StaticObj.m_modifyPath.SetStraight(GetMapX(), GetMapY());
					}
				}
			}
			
			// パスができているか
			if (m_isCreated) {
				// 最後の座標を記憶しておく
				m_lastMapX = GetMapX();
				m_lastMapY = GetMapY();
			}
		}

		/**
         *	Road Modify.
         */
		private void MoveRoad() {
			bool update = false;
			// When no preview exists, this call only builds one, and its position edit waits for
			// the next drag.
			if (!m_isCreated) {
				CreateRoad();
				return;
			}
			if (m_addType == AddType.CURVE) {
				update = StaticObj.m_modifyPath.ModifyLastCurve(GetMapX(), GetMapY());
			} else if (m_addType == AddType.STRAIGHT) {
				update = StaticObj.m_modifyPath.ModifyLastStraight(GetMapX(), GetMapY());
			}
			// The remembered end moves only when the Modify call reports success.
			if (update) {
				// 最後の座標を記憶しておく
				m_lastMapX = GetMapX();
				m_lastMapY = GetMapY();
			}
		}

		/**
         *	Update Position.<br>
         */
		public override void UpdatePos() {
			//入力パスにSegmentがないときは UpdatePos()を処理を終了する
			if (StaticObj.m_inputPath.m_numSegment == 0) {
				// With an empty path the handle is left where it is.
				return;
			}

			// 車示す白い点の位置表示更新
			double lastAngle;
			double lastX;
			double lastY;
			StaticObj.m_inputPath.GetLastAngle(out lastAngle);
			StaticObj.m_inputPath.GetLastPos(out lastX, out lastY);
			MapVector2 mapLastPos = new MapVector2();
			mapLastPos.SetMapPos(lastX, lastY);

			// Places the handle a polar offset of GetSpriteRectSize(AddSpriteOffset) along the
			// last heading; the x part is added and the y part subtracted in root space.
			Point pos = Point.fromPolar(MapVector2.GetSpriteRectSize(StaticObj.AddSpriteOffset), lastAngle);
			double x = mapLastPos.RootX + (double)pos.x;
			double y = mapLastPos.RootY - (double)pos.y;

			// AddのSpriteを最後の位置より少し離れた位置に置く
			Move(x, y);
		}

		/// <summary>
		/// m_enabledをTrueに戻して有効にする.
		/// </summary>
		public void Enabled() {
			// Showing requires both the sprite and the m_enabled flag.
			if (m_UISprite && m_enabled) {
				m_UISprite.enabled = true;
			}
		}

		/// <summary>
		/// m_enabledをFalseにして無効にする.
		/// </summary>
		public void Disabled() {
			if (m_UISprite) {
				m_UISprite.enabled = false;
			}
		}

		/// <summary>
		/// m_enabled Set.
		/// </summary>
		public bool EnabledSet {
			set {
				m_enabled = (bool)value;
			}
			get {
				return m_enabled;
			}
		}
	}
}
