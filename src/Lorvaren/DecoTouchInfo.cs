/*
 * Turns the current NGUI touch into map coordinates, asks StaticObj.m_inputPath which segment is
 * touched, and caches the touch results that the path reports. SetNewInfo handles both plain
 * touches and drag slides. In a slide, the first event fixes a clamped offset from the previous
 * plain event, and later events are shifted back by it. SetNewInfoDrag takes the raw touch.
 * CalcVPos passes this object to GetVpos, so one of the two setters must run before it.
 */
namespace Lorvaren
{
  /// <summary> 
  /// 装飾アイテム配置用のタッチ情報をまとめておくクラス
  /// </summary>
  public class DecoTouchInfo
  {
    /// <summary>
    /// During a point search that is not click-locked, this value is sent back to GetTouchedSegment
    /// as the requested segment; InitSlide resets it.
    /// </summary>
    int m_touchedSegment = -1; // -1ならタッチしている線分は無い

    //戻り値セット用
    MapVector2 m_mv = new MapVector2();
    /// <summary>
    /// These results are copied from m_inputPath after each GetTouchedSegment call. The names
    /// differ from their sources: m_isTouch comes from IsTouchedRight and m_isPointInner from
    /// IsTouchedArc2nd.
    /// </summary>
    bool m_isTouch;
    bool m_isPointInner;
    double m_minCurveNoLoop; //このcurveNoはループ線分用の計算では使用されないため注意
    double m_cent;
    Point m_RoadPos = new Point();

    /// <summary>
    /// Written by GetTouchedSegment through its ref parameter.
    /// </summary>
    double m_distanceFromCenter;

    /// <summary>
    /// Set only by CalcVPos; it reads 0 until that has run.
    /// </summary>
    double m_vpos;

    //ドラッグスライド用
    double m_dragStartX;
    /// <summary>
    /// The start fields hold the position of the last non-slide event. The delta fields hold the
    /// offset fixed on the first slide event, and the flag marks that this offset is already set.
    /// </summary>
    double m_dragStartY;
    double m_dragStartToDeltaX;
    double m_dragStartToDeltaY;
    bool m_dragSlideFirstFlag;

    /// <summary> 
    /// コンストラクタ
    /// </summary>
    public DecoTouchInfo()
    {
    }
    /// <summary> 
    /// メンバーをコピーした複製を返す
    /// </summary>
    public DecoTouchInfo Clone()
    {
      // MemberwiseClone copies field values only. Whether m_mv and m_RoadPos are shared with the
      // copy depends on whether their types are classes.
      return (DecoTouchInfo)this.MemberwiseClone ();
    }


    /// <summary> 
    /// 情報取得
    /// </summary>
    /// <param name="beanSlide">合流分岐エディタ内でのドラッグスライドか</param>
    /// <param name="canSnap">吸着するか</param>
    /// <param name="addX">追加X量</param>
    /// <param name="addY">追加Y量</param>
    public void SetNewInfo(bool beanSlide, bool canSnap,
                           double addX = 0, double addY = 0,
                           bool isPointSearch = false, bool isClickLock = false)
    {
      // NGUI標準のイベント座標
      double evX = UICamera.currentTouch.pos.x + addX;
      // addX and addY shift the raw touch before any other use.
      double evY = UICamera.currentTouch.pos.y + addY;

      if (beanSlide)
      {

        // Only the first slide event of a drag computes the offset; later ones reuse it until a
        // non-slide call clears the flag.
        if ( !m_dragSlideFirstFlag )
        {
          m_dragSlideFirstFlag = true;
          // Offset from the last non-slide event to this one, clamped in the lines below.
          m_dragStartToDeltaX = evX - m_dragStartX;
          m_dragStartToDeltaY = evY - m_dragStartY;

          // The offset is clamped per axis to plus or minus MapVector2.DeviceHeight / 20: with a
          // height of 800 the limit is 40, so an offset of 55 becomes 40.
          double gridSize = MapVector2.DeviceHeight / 20d;

          if ( m_dragStartToDeltaX > gridSize) m_dragStartToDeltaX = gridSize;
          if ( m_dragStartToDeltaX < -gridSize) m_dragStartToDeltaX = -gridSize;
          if ( m_dragStartToDeltaY > gridSize) m_dragStartToDeltaY = gridSize;
          if ( m_dragStartToDeltaY < -gridSize) m_dragStartToDeltaY = -gridSize;
        }

        // Example: start (100,100) and first slide event (130,90) give the offset (30,-10). A
        // later event at (200,150) is then placed at (170,160).
        double	correctPosX = evX - m_dragStartToDeltaX;
      	double	correctPosY = evY - m_dragStartToDeltaY;

        m_mv.SetDevicePos (correctPosX, correctPosY);
      }
      else
      {
      	m_dragSlideFirstFlag = false;	//次回のドラッグに向けてクリアしておく（この条件に入るのは基本的にドラッグ終了後なのでここでクリアしてよし）
        // A point search ignores the touch and sets m_mv's root position to (0,0).
        if (isPointSearch) {
          m_mv.SetRootPos(0,0);
        }
        else
        {
          m_mv.SetDevicePos (evX, evY          );
        }

      	m_dragStartX = evX;		//このイベントが次回のドラッグスライドイベントの開始位置になるようにセットしておく
      	m_dragStartY = evY;
      }

    ///////////////////////////////////////

    int reqSegment;
    // A point search without click lock asks again for the previously touched segment. With click
    // lock, or without a point search, -1 is requested.
    if (isPointSearch)
    {
      reqSegment = isClickLock ? -1 : m_touchedSegment;
    }
    else
    {
      reqSegment = -1;
    }

    // Replaces m_touchedSegment and writes m_distanceFromCenter through ref; the first two
    // arguments are the same constants as in SetNewInfoDrag.
    m_touchedSegment = StaticObj.m_inputPath.GetTouchedSegment (
      0,
      true,
      beanSlide,
      m_mv.DeviceX,
      m_mv.DeviceY,
      ref m_distanceFromCenter,
      reqSegment,
      isPointSearch,
      canSnap
      );

    // Copied immediately after the call, so they describe this touch.
    m_isTouch           = StaticObj.m_inputPath.IsTouchedRight;
    m_isPointInner      = StaticObj.m_inputPath.IsTouchedArc2nd;
    m_minCurveNoLoop    = StaticObj.m_inputPath.TouchedRatio;
    m_cent              = StaticObj.m_inputPath.TouchedAngle;
    m_RoadPos           = StaticObj.m_inputPath.TouchedPos;
    }

    /// <summary> 
    /// 装飾アイテムをドラッグした時に専用の情報セットを行うメソッド
    /// </summary>
    /// <param name="beanSlide">合流分岐エディタ内でのドラッグスライドか</param>
    /// <param name="canSnap">吸着するか</param>
    public void SetNewInfoDrag(bool beanSlide, bool canSnap)
    {
      // NGUI標準のイベント座標
      double evX = (double)UICamera.currentTouch.pos.x;
      double evY = (double)UICamera.currentTouch.pos.y;

      // Uses the raw touch with no offset or addX/addY. It records the start position so that a
      // following slide in SetNewInfo measures from here, and it leaves m_dragSlideFirstFlag
      // unchanged.
      m_mv.SetDevicePos (evX, evY);
      m_dragStartX = evX;
      m_dragStartY = evY;
      m_touchedSegment = StaticObj.m_inputPath.GetTouchedSegment (
        0,     // 装飾アイテムをカーソルに持っているとき（ドラッグ時以外）は最初のカーブを渡せば良い
        true,
        beanSlide,
        m_mv.DeviceX,
        m_mv.DeviceY,
        ref m_distanceFromCenter,
        -1,
        false,
        canSnap
      );

      m_isTouch           = StaticObj.m_inputPath.IsTouchedRight;
      m_isPointInner      = StaticObj.m_inputPath.IsTouchedArc2nd;
      m_minCurveNoLoop    = StaticObj.m_inputPath.TouchedRatio;
      m_cent              = StaticObj.m_inputPath.TouchedAngle;
      m_RoadPos           = StaticObj.m_inputPath.TouchedPos;
    }

    // 取ってきた情報を元に、オブジェクトの位置indexを算出し、返す
    public double CalcVPos()
    {
      // GetVpos receives this object, so it sees whatever the last SetNewInfo or SetNewInfoDrag
      // stored.
      m_vpos = StaticObj.m_inputPath.GetVpos(this);
      return m_vpos;
    }

    public void InitSlide() {
      // Resets only the segment; the drag offset and the flag keep their values.
      m_touchedSegment = -1;
    }


    public bool un{
      // True after a call that found a segment, false while m_touchedSegment is -1.
      get{ return m_touchedSegment >= 0;}
    }
    public double uo{
      get{ return m_mv.RootX;}
    }
    public double up{
      get{ return m_mv.RootY;}
    }

    /// <summary> 
    /// 絶対座標
    /// </summary>
    public Point GetRoadPos()
    {
      return m_RoadPos;
    }
    /// <summary> 
    /// 絶対座標
    /// </summary>
    public double uq{
      get{ return m_RoadPos.x;}
    }
    /// <summary> 
    /// 絶対座標
    /// </summary>
    public double ur{
      get{ return m_RoadPos.y; }
    }
    /// <summary> 
    /// Decoはカーブ用の特別なcenterが設定される
    /// </summary>
    public double ࡧ{
      get{ return m_cent;          }
    }
    public bool ࡌ{
      get{ return m_isTouch;       }
      // ࡌ is the only property with a setter, so callers can override the touch result without a
      // new query.
      set{ m_isTouch = value;      }
    }
    public int us{
      get{ return m_touchedSegment;}
    }
    public bool ࠌ{
      get{ return m_isPointInner;  }
    }
    /// <summary> 
    /// ループ線分でなくタッチしている線分末端のcurveNo
    /// </summary>
    public double ut{
      get{ return m_minCurveNoLoop;}
    }
    public double ࡊ{
      get{ return m_vpos;          }
    }
    public bool uu{
      // True from the first slide event until the next non-slide SetNewInfo call.
      get{ return m_dragSlideFirstFlag; }
    }
    public double ࠉ{
      get{ return m_distanceFromCenter; }
    }
  };
}
