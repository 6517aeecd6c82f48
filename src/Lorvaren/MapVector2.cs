/*
 * Holds one point in three coordinate systems at once: Root, Device (pixels, x right, y down) and
 * Map (y up). Whichever Set*Pos was called last fills all three. Every conversion goes through a
 * shared normalized unit: the offset from the screen center divided by the device height. Root
 * multiplies that unit by the root size, and Map multiplies it by the view size, flips y and adds
 * the view position. These sizes and positions are static and shared by all vectors, so changing
 * them does not update existing vectors until ReCalc is called.
 */
using UnityEngine;

namespace Lorvaren
{
	///	<summary>
	///	座標に特化したベクトルクラス
	/// 各種単位間の相互変換機能もサポート
	///	</summary>
	public class MapVector2
	{
		/// <summary>
		/// MemberwiseClone copies all six coordinates; the copy shares nothing mutable with the
		/// original.
		/// </summary>
		public MapVector2 Clone()
		{
			return (MapVector2)this.MemberwiseClone();
		}


		///	<summary>
		///	ルートサイズ 
		///	</summary>
		static private double m_rootSize = 1.0;

		static public double RootSize
		{
			get { return m_rootSize; }
		}
		
		//デバイス上の幅をXの単位に合わせるとこの高さになる
		static public double RootWidth
		{
			// Root size scaled by the aspect ratio; with root 720 and device 1280x720 this gives
			// 1280.
			get { return m_rootSize * m_deviceWidth / m_deviceHeight; }
		}
		
		//基準レイアウト(960x720)でのRootの幅
		static public double DefaultRootWidth = 960.0;
		//デコ画面のスライダー端の余白(基準レイアウトの高さとその表示の高さ)
		static public double MAP_BASE_SIZE = 720.0;
		static public double MAP_SCALE_SIZE = 720.0;
		//デコ画面の移動ボタンでのVpos移動量(毎秒)
		static public float MOVE_SPEED = 100.0f;

		///	ルートサイズの設定
		static public void SetRootSize(double rootSize)
		{
			m_rootSize = rootSize;
		}
		
		
		///	<summary>
		///	デバイスの縦横サイズ
		///	</summary>
		static private double m_deviceWidth=1.0;
		static private double m_deviceHeight=1.0;
		static public double DeviceHeight
		{
			get { return m_deviceHeight; }
		}
		//デバイス上の高さをXの単位に合わせるとこの幅になる
		static public double DeviceAspect
		{
			get { return m_deviceWidth / m_deviceHeight; }
		}
		///	デバイスの解像度
		static public void SetDeviceSize(double argWidth, double argHeight)
		{
			m_deviceWidth = argWidth;
			m_deviceHeight = argHeight;
		}
		
		///	<summary>
		///	表示密度(DPI)
		///	</summary>
		static private float m_dpi = 300.0f;
		/// <summary>
		/// Stays 15 until SetDPI, which sets it to dpi/8 truncated, so 320 DPI gives 40.
		/// </summary>
		static public int zoomLenThreshold = 15;
		static public void SetDPI(float arg)
		{
			m_dpi = arg;
			zoomLenThreshold = (int)(m_dpi/8.0f);  // 少し小さいほうが見やすい
		}
		
		/// <summary>
		/// ビューポートのサイズのみ
		/// </summary>
		static private double m_viewSize = 1.0;
		/// <summary>
		/// Map units spanned by the full device height, which is the normalized range from -0.5 to
		/// 0.5.
		/// </summary>
		static public double ViewSize
		{
			get { return m_viewSize; }
		}
		static public void SetViewSize(double argDivSize)
		{
			m_viewSize = argDivSize;
		}
		
		///	<summary>
		///	ビューポートの位置（座標）
		///	</summary>
		static private double m_vpx = 0.0;
		static private double m_vpy = 0.0;
		static public void SetViewPos(double argX, double argY)
		{
			m_vpx = argX;
			m_vpy = argY;
		}
		static public double ViewPosX
		{
			get { return m_vpx; }
		}
		static public double ViewPosY
		{
			get { return m_vpy; }
		}



		///	<summary>
		///	Root座標系
		///	</summary>
		private double txEntity;
		private double tyEntity;
		
		public double RootX
		{
			get{return txEntity;}
		}
		public double RootY
		{
			get{return tyEntity;}
		}

		///	<summary>
		///	端末座標系 (xは右向きが大きい値、yは下向きが大きい値、エディタ座標は逆
		/// </summary>
		private double txDevice;
		private double tyDevice;
		public double DeviceX
		{
			get{return txDevice;}
		}
		public double DeviceY
        {
			get{return tyDevice;}
		}

		///	<summary>
		///	マップ座標系
		/// </summary>
		private double txMap;
		private double tyMap;
		public double MapX
		{
			get{return txMap;}
		}
		public double MapY
		{
			get{return tyMap;}
		}

		/// <summary>
		/// With device 1280x720 and view size 100, point (1000,180) normalizes to (0.5,-0.25),
		/// giving map offsets (50,25) with y flipped.
		/// </summary>
		static public void CalcDeviceToMapCenterDiff(double xd, double yd, out double outXDiff_Device, out double outYDiff_Device)
		{
			///現ウィンドウ中央からxdydを算定する
			double xal = (xd - m_deviceWidth*0.5) / m_deviceHeight;
			double yal = (yd - m_deviceHeight*0.5) / m_deviceHeight;
			outXDiff_Device = 1.0 * xal  * m_viewSize;
			outYDiff_Device = -1.0 * yal * m_viewSize;		//デバイスから、Unify変換
		}




		/// <summary>
		/// RootのX,Yでセット
		/// </summary>
		public void SetRootPos(double xa, double ya)
		{
			txEntity = xa;
			tyEntity = ya;
			
			double xal = xa / m_rootSize;
			double yal = ya / m_rootSize;
			
			txDevice = xal * m_deviceHeight;
			tyDevice = yal * m_deviceHeight;
			txDevice += m_deviceWidth*0.5;
			tyDevice += m_deviceHeight*0.5;

			txMap	 =   xal * m_viewSize;						//デバイスから、Unify変換
			tyMap 	 =   -yal * m_viewSize;						//デバイスから、Unify変換
			txMap 	+=   m_vpx;
			tyMap 	+=   m_vpy;
		}

		///	<summary>
		/// 端末座標でセット
		/// </summary>
		public void SetDevicePos(double devicePosX, double devicePosY)
		{
            txDevice = devicePosX;
            tyDevice = devicePosY;
			
			double xd = (devicePosX-m_deviceWidth*0.5) / m_deviceHeight;
			double yd = (devicePosY-m_deviceHeight*0.5) / m_deviceHeight;

			txEntity = xd * m_rootSize;
			tyEntity = yd * m_rootSize;
			txMap	 =   xd  * m_viewSize;
            tyMap    =   -yd * m_viewSize;
            txMap    +=   m_vpx;
            tyMap    +=   m_vpy;
		}

		///	<summary>
		/// マップ座標でセット
		/// </summary>
		public void SetMapPos(double xa, double ya)
		{
			txMap = xa;
			tyMap = ya;

			double xal = xa - m_vpx;
			double yal = ya - m_vpy;
			xal /= m_viewSize;
			yal /= -m_viewSize;

			txEntity = xal * m_rootSize;
			tyEntity = yal * m_rootSize;
			
			txDevice = xal  * m_deviceHeight;
            tyDevice = yal * m_deviceHeight;
			txDevice += m_deviceWidth*0.5;
			tyDevice += m_deviceHeight*0.5;
		}

		///	<summary>
		///	現在のMapの位置から現在のDevice, Rootの位置に直す
		/// </summary>
		public void ReCalc()
		{
			// Keeps the map position and recomputes device and root positions from the current
			// statics, for example after SetViewPos scrolls the view.
			SetMapPos(this.txMap, this.tyMap);
		}





		///	<summary>
		///　前回のマウス押下時の座標との差分からMapベクトルを取得する
		/// </summary>
		static public void GetMapDrag(ref Vector2 argDevice, out double t, out double n)
		{
			// With view 100 and height 720, a drag of (72,-36) pixels gives a map delta of (10,5),
			// with y flipped.
			double work = m_viewSize / m_deviceHeight;	//1pxごとの量
			t = argDevice.x * work;						//デバイスから、Unify変換
			n = -argDevice.y * work;					//デバイスから、Unify変換
		}
		static public void GetRootDrag(double argDeviceX, double argDeviceY, out double tempX, out double tempY)
		{
			// Unlike GetMapDrag, y is not negated, because Root shares the device's downward y
			// direction.
			double work = m_rootSize / m_deviceHeight;	//1pxごとの量
			tempX = argDeviceX * work;					//デバイスから、Unify変換
			tempY = argDeviceY * work;					//デバイスから、Unify変換
		}

		
		///	<summary>
		/// Map単位の長さをRoot単位に変換
		///	</summary>
		static public double GetRootSize(double arg)
		{
			// With root 720 and view 100, a map length of 10 becomes 72 root units.
			return arg * m_rootSize / m_viewSize;
		}

		//	<summary>
		//	SpriteのRectサイズを生成
		//	</summary>
		static public double GetSpriteRectSize(double arg)
		{
			// Scales a size ratio by the root size, the same computation as
			// GetSpriteLocalPosition.
			return m_rootSize * arg;	//スプライトだからroot*(拡縮率)
		}

		//	<summary>
		//	sprite単位に変更
		//	</summary>
		static public double GetSpriteLocalPosition(double arg)
		{
			return m_rootSize * arg;	//スプライトだからroot*(拡縮率)
		}

		
		static public double GetSpriteHitSize(double arg)
		{
			// Scales by device height, giving a hit size in pixels.
			return arg * m_deviceHeight;		//当たり判定だからdevice基準
		}

		//	<summary>
		//	Mapから見ての単位
		//	</summary>
		static public double GetMapLength(double arg)
		{
			// Turns a normalized length, where 1.0 is the device height, into map units.
			return arg * m_viewSize;
		}
	}

}
