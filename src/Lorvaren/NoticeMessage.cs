namespace Lorvaren
{
	/// <summary>
	/// Passes an editor notice (its type and the localized text from StaticText) to the one
	/// registered listener, PrintNotice.
	/// </summary>
	public class NoticeMessage
	{
		public enum NoticeType
		{
			EMPTY,
			SEGMENT_MAX,
			SEGMENT_LENGTH,
			SEGMENT_MIN,
			MAX_ITEMS,
			MAX_AUDIENCE,
			HIT_WALL,
			HIT_GROUND,
			SHORT,
			NEXT_CURVE,
			COURSE_LENGTH,
			CORNER_R,
		}

		// Returns true when the notice was already showing.
		public delegate bool CallBack(NoticeType type, string message);

		private CallBack m_callBack = null;

		// null removes the listener
		public void SetCallBack(CallBack cb)
		{
			m_callBack = cb;
		}

		public void PutMessage(NoticeType type)
		{
			if (m_callBack != null)
			{
				m_callBack(type, GetText(type));
			}
		}

		private static string GetText(NoticeType type)
		{
			switch (type)
			{
			case NoticeType.SEGMENT_MAX:	return StaticText.SEGMENT_MAX;
			case NoticeType.SEGMENT_LENGTH:	return StaticText.SEGMENT_LENGTH;
			case NoticeType.SEGMENT_MIN:	return StaticText.SEGMENT_MIN;
			case NoticeType.MAX_ITEMS:		return StaticText.MAX_ITEMS;
			case NoticeType.MAX_AUDIENCE:	return StaticText.MAX_AUDIENCE;
			case NoticeType.HIT_WALL:		return StaticText.HIT_WALL;
			case NoticeType.HIT_GROUND:		return StaticText.HIT_GROUND;
			case NoticeType.SHORT:			return StaticText.SHORT;
			case NoticeType.NEXT_CURVE:		return StaticText.NEXT_CURVE;
			case NoticeType.COURSE_LENGTH:	return StaticText.COURSE_LENGTH;
			case NoticeType.CORNER_R:		return StaticText.CORNER_R;
			default:						return string.Empty;
			}
		}
	}
}
