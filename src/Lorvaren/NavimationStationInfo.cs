namespace Lorvaren
{
	/// <summary>
	/// A span along a track, from vStart to vEnd, that is decorated with one rail type.
	/// </summary>
	public struct DecoArea
	{
		public int decoratedRailType;							// 装飾する線路の種類
		public double vStart;
		public double vEnd;
		
		public DecoArea(int inRailType, double argVStart, double argVEnd)
		{
			decoratedRailType = inRailType;
			vStart	= argVStart;
			vEnd	= argVEnd;
		}
	}
	
	/// <summary>
	/// One decoration item on the left or right side of the track, at position m_vpos.
	/// </summary>
	public struct DecoObj
	{
		public bool 	m_isLeft;
		public Track 	m_itemTrack;
		public double	m_itemLength;
		public double 	m_vpos;										// 開始位置
		public int		m_decoRailType;
		public int		m_railUnitIndex;
		
		public DecoObj(bool arg_isLeft, Track arg_itemTrack, double arg_itemLength, double arg_vpos, int arg_decoRailType, int arg_RailUnitIndex)
		{
			m_isLeft = arg_isLeft;
			m_itemTrack = arg_itemTrack;
			m_itemLength = arg_itemLength;
			m_vpos = arg_vpos;
			m_decoRailType = arg_decoRailType;
			m_railUnitIndex = arg_RailUnitIndex;
		}
		
		/// <summary>
		/// True only for the two rail types treated as obstacles.
		/// </summary>
		public bool isDecoObstacle
		{
			get { return m_decoRailType == (int)eRailType.FlexibleTrack || m_decoRailType == (int)eRailType.AntiGravity ; }
		}

		/// <summary>
		/// Gates span the road: drawn on the centre line whatever their stored track.
		/// </summary>
		public bool m_isCenter
		{
			get { return m_decoRailType == (int)SelectItemManager.DECO_RAIL_TYPE.CIRCUIT_GATE || m_decoRailType == (int)SelectItemManager.DECO_RAIL_TYPE.RALLY_GATE ; }
		}

		/// <summary>
		/// A gate is stored on the left side and also takes the same place on the right side.
		/// </summary>
		public bool m_isRightMove
		{
			get { return m_isCenter ; }
		}
	}
}
