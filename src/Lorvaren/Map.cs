/*
 * Turns one- and two-finger touch events into map scrolling and pinch zooming, with inertia after
 * release. Each finger's Select, Drag and Deselect calls update the tap and drag flags and call
 * ChangeMode, which anchors view_center_x/y to the map point under the finger, or under the
 * midpoint of two fingers. Update then derives a view size from the finger spacing and a device
 * center from the touch positions. The resulting view position and size go into static state on
 * MapVector2, so every Map instance drives the same view. updateViewPosition is polled separately:
 * it applies smoothed motion while a finger is down and lets the stored velocities decay after
 * release.
 */
using UnityEngine;
using System;									// Math等に必要
namespace Lorvaren
{
	//------------------------------------------------------------------------
	// Map
	//------------------------------------------------------------------------
	//=========================================================================
	//      マップ表示システム
	//      xy座標(double)移動量倍率(double)四角(フレーム)回転量(double)移動量倍率絶対値(int)
	//      端末情報(可)xy座標(double)
	//=========================================================================
	public class Map
	{
		/// <summary>
		/// Device position of the first finger; its MapX/MapY give the map point under it, which
		/// ChangeMode uses as the anchor.
		/// </summary>
		private MapVector2 m_touchPos = new MapVector2();       // 1本目タッチの端末位置情報
		/// <summary>
		/// Map-space anchor that the view is kept aligned to; ChangeMode sets it and
		/// SetDeviceToViewPostion reads it.
		/// </summary>
		private double view_center_x = 0;                       // ビュー中心座標X
		private double view_center_y = 0;                       // ビュー中心座標Y
		/// <summary>
		/// Baseline finger spacing for the pinch ratio in Update; it never drops below 1.
		/// </summary>
		private double pre_len = 0;                         // 変更後の2つのタッチの距離
		/// <summary>
		/// View size captured together with pre_len, so the pinch ratio starts at 1.
		/// </summary>
		private double pre_view_s = 0;                      // 変更前の補正値
		/// <summary>
		/// Tap flags mean a finger is down; drag flags mean that finger's first drag event has
		/// already anchored positions, so its later drags go to Update.
		/// </summary>
		private bool b_tap1st = false;						// タップ検出1本目
		private MapVector2 m_touch2Pos = new MapVector2();      // 2本目タッチの端末位置情報
		private bool b_tap2nd = false;						// 1本目、2本目タッチ
		private bool b_drag1st = false;						// ドラッグ検出1本目
		private bool b_drag2nd = false;						// ドラッグ検出2本目
		
		// ZoomScrollチェックボックス
		public static bool SmoothZoom = false;				// ズーム
		/// <summary>
		/// Both flags are static and shared by all instances; with SmoothZoom the target size waits
		/// for updateViewPosition, and with SmoothScroll the new device center does too.
		/// </summary>
		public static bool SmoothScroll = true;				// スクロール
		
		// チャージ補正直接反映
		private bool is_update = false;
		
		// 各サンプルのビュー変化量の係数
		private double view_len;                            // 二点間の長さ
		
		/// <summary>
		/// org_view_size is the target size, pre_view_size the size seen on the previous
		/// updateViewPosition call, and vel_view_size the averaged per-call change that drives zoom
		/// inertia.
		/// </summary>
		public double org_view_size = 100;                      // view_s
		public double pre_view_size = 100;                      // チャージ補正
		public double vel_view_size;                        // チャージ補正
		
		// マニピュレータ
		private UnityEngine.Vector2 tmp_fc = default(UnityEngine.Vector2);  // origin
		private UnityEngine.Vector2 tmp_dp = default(UnityEngine.Vector2);  // change
		
		/// <summary>
		/// Scratch position reused by calcMapPositionFromDeviceCenter instead of allocating one per
		/// call.
		/// </summary>
		private MapVector2 mTmp2 = new MapVector2();
		
		// 遊びの部分
		private DVector2 m_NextViewCenter = new DVector2();
		/// <summary>
		/// All in device coordinates: m_OldViewCenter is the center from the previous call,
		/// m_NextDev the newest center, and m_GapDev the averaged movement per call between them,
		/// which becomes scroll inertia.
		/// </summary>
		private DVector2 m_OldViewCenter = new DVector2();
		private DVector2 m_NextDev = new DVector2();
		private DVector2 m_GapDev = new DVector2();
		
		// -----------------------------------------------------------------
		// Map
		//      結果 : インスタンス作成、初期化
		// -----------------------------------------------------------------
		public Map()
		{
			// 初期化
			Clear();
		}
		
		//------------------------------------------------------------------------
		// clear
		//------------------------------------------------------------------------
		public void Clear()
		{
			// Starts with a view as tall as the map, no zoom velocity, and the view centered at
			// the origin.
			initViewSize(StaticObj.m_mapHeight);
			MapVector2.SetViewPos(0, 0);
		}
		
		// -----------------------------------------------------------------
		// Select1st
		// -----------------------------------------------------------------
		public void Select1st(UnityEngine.Vector2 pos1st, bool isFirst = true)
		{
			m_touchPos.SetDevicePos(pos1st.x, pos1st.y);
			
			b_tap1st = true;
			b_drag1st = false;
			ChangeMode();
			
			// isFirst false re-anchors and zeroes the gap, which stops inertia; true keeps the gap
			// so the motion carries on without a jump.
			if(isFirst == false)
				InitDevicePos();
			else
				ChangeDevicePos();
		}
		public void Select1st()
		{
			// The parameterless overload always takes the resetting path.
			Select1st(UICamera.currentTouch.pos, false);
		}
		public void Select1st(ref MapVector2 drag1st)
		{
			// Same steps as Select1st(pos, false), but the position comes from a MapVector2.
			m_touchPos.SetDevicePos(drag1st.DeviceX, drag1st.DeviceY);
			
			b_tap1st = true;
			b_drag1st = false;
			ChangeMode();
			
			InitDevicePos();
		}
		
		// -----------------------------------------------------------------
		// Deselect1st
		// -----------------------------------------------------------------
		public void Deselect1st()
		{
			b_tap1st = false;
			// If the second finger is still down, its drag flag is cleared so its next Drag2nd
			// re-anchors instead of running Update against stale state.
			if(b_tap2nd == true)
			{
				// 指が離れたので、ドラッグ量を計算しておく
				m_touch2Pos.ReCalc();
				b_drag2nd = false;
			}
			// ChangeMode switches to scroll mode anchored on the remaining finger, and
			// ChangeDevicePos back-dates the old center so the averaged velocity survives the
			// change.
			ChangeMode();
			ChangeDevicePos();
		}

		// -----------------------------------------------------------------
		// Drag1st
		// -----------------------------------------------------------------
		public void Drag1st()
		{
			m_touchPos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			
			// The first drag after a select only anchors positions; from the second drag on,
			// Update moves the view.
			if(b_drag1st == false)
			{
				b_drag1st = true;
				ChangeMode();
				
				InitDevicePos();
			}
			else
				Update();
		}

		// -----------------------------------------------------------------
		// CopyFrom2ndTo1st
		// -----------------------------------------------------------------
		public void CopyFrom2ndTo1st()
		{
			// Only the device coordinates are copied; no flags change and nothing is re-anchored.
			m_touchPos.SetDevicePos(m_touch2Pos.DeviceX, m_touch2Pos.DeviceY);
		}

		// -----------------------------------------------------------------
		// Select2nd
		// -----------------------------------------------------------------
		public void Select2nd(UnityEngine.Vector2 pos2nd)
		{
			m_touch2Pos.SetDevicePos(pos2nd.x, pos2nd.y);
			
			b_tap2nd = true;
			b_drag2nd = false;
			ChangeMode();
			// ChangeMode has already anchored the two-finger midpoint; ChangeDevicePos keeps the
			// current gap.
			ChangeDevicePos();
		}
		public void Select2nd()
		{
			Select2nd(UICamera.currentTouch.pos);
		}
		
		// -----------------------------------------------------------------
		// Deselect2nd
		//      結果 : なし
		// -----------------------------------------------------------------
		public void Deselect2nd()
		{
			b_tap2nd = false;
			// Mirrors Deselect1st: the remaining first finger must re-anchor on its next drag.
			if(b_tap1st == true)
			{
				// 指が離れたので、ドラッグ量を計算しておく
				m_touchPos.ReCalc();
				b_drag1st = false;
			}
			ChangeMode();
			ChangeDevicePos();
		}
		
		// -----------------------------------------------------------------
		// Drag2nd
		// -----------------------------------------------------------------
		public void Drag2nd()
		{
			m_touch2Pos.SetDevicePos(UICamera.currentTouch.pos.x, UICamera.currentTouch.pos.y);
			
			if(b_drag2nd == false)
			{
				b_drag2nd = true;
				ChangeMode();
				// Unlike Drag1st, the first drag of the second finger keeps the gap instead of
				// zeroing it.
				ChangeDevicePos();
			}
			else
				Update();
		}
		
		// -----------------------------------------------------------------
		// updateTouchPos
		// -----------------------------------------------------------------
		public void updateTouchPos(int id1, int id2)
		{
			// Matches touches by fingerId; an id not among the current touches leaves that
			// position unchanged, and if both ids are equal one touch sets both positions.
			for(int i = 0; i < Input.touchCount; i++)
			{
				Touch touch = Input.GetTouch(i);
				if (id1 == touch.fingerId)
				{
					m_touchPos.SetDevicePos(touch.position.x, touch.position.y);
				}
				if (id2 == touch.fingerId)
				{
					m_touch2Pos.SetDevicePos(touch.position.x, touch.position.y);
				}
			}
		}
		
		// -----------------------------------------------------------------
		// ZoomIn [ ZoomInSliderの処理から派生 ]
		// -----------------------------------------------------------------
		public void ZoomIn()
		{
			// The ZOOM_RATIO factors cancel, so the upper bound is the map height; the button
			// minimum of 200 is larger than the pinch minimum of 100.
			double max = StaticObj.m_mapHeight * StaticObj.ZOOM_RATIO / StaticObj.ZOOM_RATIO;
			double min = 200;
			
			// Scaling by 0.8 shrinks the visible area; ZoomOut's 1.25 is its inverse, so 1000
			// becomes 800 and then 1000 again unless a clamp applies.
			double size = MapVector2.ViewSize * 0.8;
			if(size > max)
				size = max;
			else
			if(size < min)
				size = min;
			
			// initViewSize applies the size at once and clears zoom velocity, so button zooms have
			// no inertia.
			initViewSize(size);
		}
	
		// -----------------------------------------------------------------
		// ZoomOut [ ZoomOutSliderの処理から派生 ]
		// -----------------------------------------------------------------
		public void ZoomOut()
		{
			double max = StaticObj.m_mapHeight * StaticObj.ZOOM_RATIO / StaticObj.ZOOM_RATIO;
			double min = 200;
			
			double size = MapVector2.ViewSize * 1.25;
			if(size > max)
				size = max;
			else
			if(size < min)
				size = min;
			
			initViewSize(size);
		}
		
		// -----------------------------------------------------------------
		// InitDevicePos
		// -----------------------------------------------------------------
		private void InitDevicePos()
		{
			// Two fingers anchor at their midpoint and one finger at its own position; with no
			// finger down nothing changes.
			if(b_tap1st == true && b_tap2nd == true)
			{
				double ww = (m_touchPos.DeviceX + m_touch2Pos.DeviceX) * 0.5f;
				double wh = (m_touchPos.DeviceY + m_touch2Pos.DeviceY) * 0.5f;
				initOrgDevicePos(ww, wh);
			}
			else
			if(b_tap1st == true || b_tap2nd == true)
			{
				double tx; 
				if(b_tap1st == true)
				{
					tx = m_touchPos.DeviceX;
				}
				else
				{
					tx = m_touch2Pos.DeviceX;
				}
				
				double ty; 
				if(b_tap1st == true)
				{
					ty = m_touchPos.DeviceY;
				}
				else
				{
					ty = m_touch2Pos.DeviceY;
				}
				
				initOrgDevicePos(tx, ty);
			}
		}
		
		// -----------------------------------------------------------------
		// ChangeDevicePos
		// -----------------------------------------------------------------
		private void ChangeDevicePos()
		{
			// Same point choice as InitDevicePos, but changeOrgDevicePos keeps the gap instead of
			// zeroing it.
			if(b_tap1st == true && b_tap2nd == true)
			{
				double ww = (m_touchPos.DeviceX + m_touch2Pos.DeviceX) * 0.5f;
				double wh = (m_touchPos.DeviceY + m_touch2Pos.DeviceY) * 0.5f;
				
				changeOrgDevicePos(ww, wh);
			}
			else
			if(b_tap1st == true || b_tap2nd == true)
			{
				double tx; 
				if(b_tap1st == true)
				{
					tx = m_touchPos.DeviceX;
				}
				else
				{
					tx = m_touch2Pos.DeviceX;
				}
				
				double ty; 
				if(b_tap1st == true)
				{
					ty = m_touchPos.DeviceY;
				}
				else
				{
					ty = m_touch2Pos.DeviceY;
				}
				
				changeOrgDevicePos(tx, ty);
			}
		}
		
		// -----------------------------------------------------------------
		// ModeChange
		// -----------------------------------------------------------------
		private void ChangeMode()
		{
			if(b_tap1st == true && b_tap2nd == true)
			{
				StaticObj.ToMapZoomMode();
				
				// The touches' map-space midpoint becomes the anchor kept under the fingers'
				// device midpoint during the pinch.
				var wx = (m_touchPos.MapX + m_touch2Pos.MapX) * 0.5f;
				var wy = (m_touchPos.MapY + m_touch2Pos.MapY) * 0.5f;
				
				view_center_x = wx;
				view_center_y = wy;
				
				double ww = m_touchPos.DeviceX - m_touch2Pos.DeviceX;
				double wh = m_touchPos.DeviceY - m_touch2Pos.DeviceY;
				double tx = Math.Sqrt(ww * ww + wh * wh);
				// Clamping to 1 keeps the division in Update from dividing by zero when the
				// fingers coincide.
				if(tx < 1)
					tx = 1;
				
				// The baseline is retaken only when the spacing differs from the last baseline by
				// more than zoomLenThreshold, and is_update stays false until Update sees the
				// threshold crossed again.
				if(Math.Abs(pre_len - tx) > MapVector2.zoomLenThreshold)
				{
					pre_len = tx;
					is_update = false;				// ズーム開始で初期化
					pre_view_s = MapVector2.ViewSize;
				}
			}
			else
			if(b_tap1st == true || b_tap2nd == true)
			{
				StaticObj.ToMapScrollMode();
				
				// 1本指タッチになった最初で拡大・スクロール状態から1本指スクロール状態に切り替える
				// 2本指スクロールの中で1本他の指が離れた場合にも2回こちらの処理が通るので
				// 1本指モードでの中ではis_updateフラグは基本的にtrueであることに注意
				view_center_x = (b_tap1st == true) ? m_touchPos.MapX : m_touch2Pos.MapX;
				view_center_y = (b_tap1st == true) ? m_touchPos.MapY : m_touch2Pos.MapY;
				
				// Scroll mode never zooms, so a later pinch has to pass the threshold in Update
				// before the size changes.
				is_update = false;
			}
		}

		// -----------------------------------------------------------------
		// Update
		// -----------------------------------------------------------------
		private void Update()
		{
			if(b_tap1st == true && b_tap2nd == true)
			{
				// 拡大縮小はここで処理する
				double max = StaticObj.m_mapHeight * StaticObj.ZOOM_RATIO / StaticObj.ZOOM_RATIO;
				// The pinch allows a smaller minimum view size than the zoom buttons.
				double min = 100;
				// カメラズーム
				double ww = (+ m_touchPos.DeviceX - m_touch2Pos.DeviceX);
				double wh = (+ m_touchPos.DeviceY - m_touch2Pos.DeviceY);
				double tx = Math.Sqrt(ww * ww + wh * wh);
				
				// Raw spacing kept before clamping, for debugPrintGUI.
				view_len = tx;
				if(tx < 1)
					tx = 1;
				
				// Zoom stays off until the spacing moves past zoomLenThreshold. The baseline is
				// then retaken at the current spacing and view size, so the ratio starts at 1 and
				// the size does not jump.
				if(is_update == false && Math.Abs (pre_len - tx) > MapVector2.zoomLenThreshold)
				{
					pre_len = tx;
					pre_view_s = MapVector2.ViewSize;
					is_update = true;
				}
				
				// The view size scales inversely with finger spacing: with pre_view_s 1000 and
				// pre_len 200, spreading to 400 gives 500 (zoom in), and pinching to 100 gives
				// 2000 before the clamp.
				double tt = pre_view_s * pre_len / tx;
				if(tt > max)
					tt = max;
				else
				if(tt < min)
					tt = min;
				
				// Until the threshold is crossed, tt is computed but not applied.
				if(is_update == true)
				{
					if(SmoothZoom == true)
					{
						// Records only the target size; updateViewPosition writes it to
						// MapVector2.
						setViewSize(tt);			// 滑らかにズーム
					}
					else
					{
						initViewSize(tt);			// 直接ズーム
					}
				}
				
				// スクロール(カメラ平行移動)
				{
					double wx = (m_touchPos.DeviceX + m_touch2Pos.DeviceX) * 0.5f;
					double wy = (m_touchPos.DeviceY + m_touch2Pos.DeviceY) * 0.5f;
					
					// The midpoint becomes the next device center in both scroll modes; direct
					// mode also moves the view immediately.
					setOrgDevicePos(wx, wy);
					
					if(SmoothScroll == true)
					{
						// 滑らかにスクロール
					}
					else
					{
						// 直接スクロール
						SetDeviceToViewPostion(wx, wy);
					}
				}
			}
			else
			if(b_tap1st == true || b_tap2nd == true)
			{
				// スクロール
				double tx; 
				if(b_tap1st == true)
				{
					tx = m_touchPos.DeviceX;
				}
				else
				{
					tx = m_touch2Pos.DeviceX;
				}
				
				double ty; 
				if(b_tap1st == true)
				{
					ty = m_touchPos.DeviceY;
				}
				else
				{
					ty = m_touch2Pos.DeviceY;
				}
				
				// The single finger's position becomes the next device center, moved now only in
				// direct mode.
				setOrgDevicePos(tx, ty);
				
				if(SmoothScroll == true)
				{
					// 滑らかにスクロール
				}
				else
				{
					// 直接スクロール
					SetDeviceToViewPostion(tx, ty);
				}
			}
		}
		
		// -----------------------------------------------------------------
		// initOrgDevicePos
		// -----------------------------------------------------------------
		void initOrgDevicePos(double wx, double wy)
		{
			// Old and next centers are set equal and the gap zeroed, so inertia stops and the next
			// measured movement starts from zero.
			m_NextDev.Set(wx, wy);
			m_OldViewCenter.Set(wx, wy);
			m_GapDev.Set(0, 0);
		}
		
		// -----------------------------------------------------------------
		// changeOrgDevicePos
		// -----------------------------------------------------------------
		void changeOrgDevicePos(double dx, double dy)
		{
			m_NextDev.Set(dx, dy);
			
			// Back-dating the old center by the gap makes next minus old equal the gap on the next
			// updateViewPosition, so the jump in center when a finger joins or leaves does not
			// disturb the averaged velocity.
			m_OldViewCenter.Set(dx - m_GapDev.x, dy - m_GapDev.y);
		}
		
		// -----------------------------------------------------------------
		// setOrgDevicePos
		// -----------------------------------------------------------------
		void setOrgDevicePos(double wx, double wy)
		{
			// Only the target center moves; the old center and the gap are left for
			// updateViewPosition.
			m_NextDev.Set(wx, wy);
		}
		
		// -----------------------------------------------------------------
		// SetDeviceToViewPostion
		// -----------------------------------------------------------------
		private void SetDeviceToViewPostion(double inputx, double inputy)
		{
			// 入力
			double offsetX, offsetY;
			// MapVector2 gives the offset for this device point, and subtracting it from the
			// anchor gives the view position that AdjustPos clamps and stores.
			MapVector2.CalcDeviceToMapCenterDiff(inputx, inputy, out offsetX, out offsetY);
			
			// new
			var wx = view_center_x - offsetX;
			var wy = view_center_y - offsetY;
			
			// device
			tmp_fc.Set((float)inputx, (float)inputy);
			tmp_dp.Set((float)offsetX, (float)offsetY);
			
			// viewの設定
			AdjustPos(wx, wy);
		}
		
		// -----------------------------------------------------------------
		// calcMapPositionFromDeviceCenter
		// -----------------------------------------------------------------
		DVector2 calcMapPositionFromDeviceCenter(double inputx, double inputy)
		{
			// Returns the anchor minus the map position of the given device point, worked out
			// through the shared mTmp2.
			DVector2 ret_view = new DVector2();
			
			mTmp2.SetDevicePos(inputx, inputy);
			
			ret_view.x = view_center_x - mTmp2.MapX;
			ret_view.y = view_center_y - mTmp2.MapY;
			
			return ret_view;
		}
		
		// -----------------------------------------------------------------
		//	AdjustPos
		// -----------------------------------------------------------------
		public void AdjustPos(double inputx, double inputy)
		{
			// Clamped in place first, so the static view position never leaves the map range.
			limitPosition(ref inputx, ref inputy);
			MapVector2.SetViewPos(inputx, inputy);
		}
		
		// -----------------------------------------------------------------
		// initViewSize
		// -----------------------------------------------------------------
		public void initViewSize(double size)
		{
			// Setting target, previous and velocity together makes the change immediate and ends
			// any zoom inertia.
			org_view_size = size;
			pre_view_size = size;
			vel_view_size = 0;
			MapVector2.SetViewSize(size);
		}
		
		// -----------------------------------------------------------------
		// setViewSize
		// -----------------------------------------------------------------
		private void setViewSize(double size)
		{
			// Only the clamped target is stored; MapVector2's size changes later in
			// updateViewPosition.
			size = limitViewSize(size);
			org_view_size = size;
		}
		
		private double limitViewSize(double size)
		{
			double max = StaticObj.m_mapHeight * StaticObj.ZOOM_RATIO / StaticObj.ZOOM_RATIO;
			double min = 100;

			if(size > max)
				return max;
			else
			if(size < min)
				return min;
			
			return size;
		}

		// -----------------------------------------------------------------
		// updateViewPosition
		// -----------------------------------------------------------------
		public void updateViewPosition()
		{
			// While a finger is down, the view follows m_NextDev and the velocities are measured
			// for use after release.
			if (b_tap1st == true || b_tap2nd == true)
			{
				SetDeviceToViewPostion(m_NextDev.x, m_NextDev.y);
				
				// Running average of movement per call: from a gap of 0, a move of 10 gives 5, a
				// further 10 gives 7.5, approaching the current speed.
				m_GapDev += m_NextDev - m_OldViewCenter;
				
				m_GapDev *= 0.5;
				
				if (SmoothZoom == true)
				{
					MapVector2.SetViewSize(org_view_size);
				}
				
				// Same averaging for zoom: the size change since the previous call is blended with
				// half of the old velocity.
				vel_view_size += org_view_size - pre_view_size;
				vel_view_size *= 0.5;
				
				// Saving the current values makes the next call measure only the change since this
				// one.
				m_OldViewCenter.Set(m_NextDev.x, m_NextDev.y);
				pre_view_size = org_view_size;
				return;
			}
			
			// An input source is active but no finger is tracked here, so both inertias stop at
			// once rather than moving the view under it.
			if(UICamera.CountInputSources() > 0)
			{
				m_GapDev = DVector2.zero;
				
				vel_view_size = 0;
				return;
			}
			
			// Inertia: the center advances by the gap on each call, carrying the view along.
			var nextx = m_OldViewCenter.x + m_GapDev.x;
			var nexty = m_OldViewCenter.y + m_GapDev.y;
			if(m_GapDev.magnitude > 0)
			{
				SetDeviceToViewPostion(nextx, nexty);
				
				m_NextDev.Set(nextx, nexty);
			}
			
			// Lerp by 1/12 keeps 11/12 of the gap, e.g. 12 then 11 then about 10.1; once below 0.1
			// it snaps to zero and the motion ends.
			m_GapDev = DVector2.Lerp(m_GapDev, DVector2.zero, 1.0/12.0f);
			if (m_GapDev.magnitude < 0.1f)
			{
				m_GapDev = DVector2.zero;
			}
			
			// Zoom inertia adds the velocity to the last size, clamped to the same range as
			// pinching.
			double s_view_size = pre_view_size + vel_view_size;
			
			if(Math.Abs (vel_view_size) > 0)
			{
				s_view_size = limitViewSize(s_view_size);
				MapVector2.SetViewSize(s_view_size);
				org_view_size = s_view_size;
			}
			
			// The velocity loses a quarter per call, e.g. 8 then 6 then 4.5, and is zeroed below
			// 0.1.
			vel_view_size -= vel_view_size / 4;
			
			if(Math.Abs (vel_view_size) < 0.1)
			{
				vel_view_size = 0;
			}
			m_OldViewCenter.Set(m_NextDev.x, m_NextDev.y);
			
			pre_view_size = org_view_size;
		}
		
		/// <summary>
		/// Keeps the view inside the map: minViewX works out to maxViewY, so x and y share one
		/// range; with map height 1000 and view size 400, both stay within -300..300.
		/// </summary>
		private void limitPosition(ref double inputx, ref double inputy)
		{
			// 入力
			// マップ表示
			double minViewY = -(StaticObj.m_mapHeight - MapVector2.ViewSize) * 0.5f;
			double maxViewY = -minViewY;
			
			double minViewX = (maxViewY - minViewY) * 0.5f;
			double maxViewX = -minViewX;

			if(inputx < maxViewX)
				inputx = maxViewX;
			else
			if(inputx > minViewX)
				inputx = minViewX;
			
			if(inputy < minViewY)
				inputy = minViewY;
			else
			if(inputy > maxViewY)
				inputy = maxViewY;
		}
		
		// -----------------------------------------------------------------
		// GetDistance
		// -----------------------------------------------------------------
		public float calc1stPosDistance(UnityEngine.Vector2 pos)
		{
			// Returns 0 when the first finger is not down.
			UnityEngine.Vector2 size = UnityEngine.Vector2.zero;
			
			if(b_tap1st == true)
			{
				UnityEngine.Vector2 touch = new UnityEngine.Vector2((float)m_touchPos.DeviceX, (float)m_touchPos.DeviceY);
				size = pos - touch;
			}
			
			return size.magnitude;
		}

		/// <summary>
		/// Returns 0 when the second finger is not down.
		/// </summary>
		public float calc2ndPosDistance(UnityEngine.Vector2 pos)
		{
			UnityEngine.Vector2 size = UnityEngine.Vector2.zero;
			if(b_tap2nd == true)
			{
				UnityEngine.Vector2 touch = new UnityEngine.Vector2((float)m_touch2Pos.DeviceX, (float)m_touch2Pos.DeviceY);
				size = pos - touch;
			}
			return size.magnitude;
		}

		/// <summary>
		/// Returns 0 unless both fingers are down.
		/// </summary>
		public float get1st2ndDistance()
		{
			UnityEngine.Vector2 size = UnityEngine.Vector2.zero;
			
			if(b_tap1st == true && b_tap2nd == true)
			{
				size.x = (float)(m_touch2Pos.DeviceX - m_touchPos.DeviceX);
				size.y = (float)(m_touch2Pos.DeviceY - m_touchPos.DeviceY);
			}
			
			return size.magnitude;
		}
		
		/// <summary>
		/// Builds multi-line debug text about the scroll, zoom and touch state; only the first two
		/// touches are read into the slots.
		/// </summary>
		public string debugPrintGUI()
		{
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			
			result.Append("DeviceCenter:" + m_NextDev.x + ", " + m_NextDev.y + "\n");
			result.Append("VelDevice:" + m_GapDev.x + ", " + m_GapDev.y + "\n");
			result.Append("VelDevice:" + m_GapDev.magnitude + "\n");
			result.Append("\n");
			result.Append("ViewSize:"+org_view_size+"\n");
			result.Append("oldSize :"+pre_view_s + " oldLen:"+pre_len+"\n");
			result.Append("newLen  :"+view_len+"\n");
			
			UnityEngine.Vector2[] each = new UnityEngine.Vector2[2];
			
			for(int i = 0; i < Input.touchCount; i++)
			{
				if(i < 2)
				{
					Touch touch = Input.GetTouch(i);
					each[i].Set(touch.position.x, touch.position.y);
				}
			}
			
			float dpi = UnityEngine.Screen.dpi;
			
			result.Append("DPI:" + dpi + " ZoomTh:" + MapVector2.zoomLenThreshold + "\n");
			
			// Spacing is shown only with two or more touches, since otherwise a slot keeps its
			// zero default.
			if(Input.touchCount >= 2)
			{
				float len = (each[1] - each[0]).magnitude;
				
				result.Append("tp0:" + each[0].x + ", " + each[0].y + "\n");
				result.Append("tp1:" + each[1].x + ", " + each[1].y + "\n");
				result.Append("length:" + len);
			}
			
			result.Append("1:" + b_tap1st + " 2:" + b_tap2nd + "\n");
			
			return result.ToString();
		}
	}
}
