/*
 * Draws a decoration item preview at depth 2000. It keeps the given DecoObj and id, then
 * initializes at the origin with the item view and hit sizes.
 */
using UnityEngine;

namespace Lorvaren
{
	public class ItemSprite : ItemCursor
	{
		public DecoObj			m_decoObj;
        private int				m_id;

		/**
         *	Awake. Script起動直後の初期化を行う.<br>
         */
		protected override void Awake() {
			base.Awake();
			m_UISprite.depth = 2000;
		}

		public void Init(ref DecoObj decoObj, int id) {
			m_decoObj = decoObj;
			m_id = id;

			//Preview の大きさは ItemPreviewSize を利用する.ワールド座標O固定
			Init(0, 0, StaticObj.ITEM_VIEW_SIZE, StaticObj.ITEM_HIT_SIZE);
		}
	}
}
