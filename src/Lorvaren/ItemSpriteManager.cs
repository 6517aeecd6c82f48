/*
 * Builds one ItemSprite per decoration or curb key from StaticObj.m_inputPath under a UI
 * container, places them on the map and picks the touched one. CreateItemSprite first wipes the
 * container's children and the dictionary, then ZoomScroll positions every tracked sprite.
 * IsTouched records the nearest touched sprite, whose key and offsets are then exposed through the
 * getMain properties.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Lorvaren
{
	/// <summary>
	/// ItemSpriteの一括管理機構
	/// </summary>
	public class ItemSpriteManager
	{
		GameObject m_parent = null;
		GameObject m_prefab = null;
		private Dictionary<int, ItemSprite> m_item = new Dictionary<int, ItemSprite>();

		/// <summary>
		/// -1 means no item is touched. The value is refreshed on each IsTouched call.
		/// </summary>
		int m_touchItemKey = -1;
		double m_itemX = 0;
		double m_itemY = 0;

		/// <summary>
		/// Remembered so that ZoomScroll repositions sprites with the same curb flag they were
		/// built with.
		/// </summary>
		bool m_isCurb = false;

		//////////////////////////////////////////////////////////////////////
		// プロパティ
		//////////////////////////////////////////////////////////////////////
		public int getMainKey
		{
			get { return m_touchItemKey; }
		}

		public double getMainX
		{
			get { return m_itemX; }
		}

		public double getMainY
		{
			get { return m_itemY; }
		}

		//////////////////////////////////////////////////////////////////////
		// メソッド
		//////////////////////////////////////////////////////////////////////

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ItemSpriteManager()
		{
			m_parent = GameObject.Find("UI Root TrackEditor/RootContainer/ItemContainer");
			m_prefab = Resources.Load("Prefabs/Item", typeof(GameObject)) as GameObject;

			DestroySprite();
		}

		/// <summary>
		/// 破棄
		/// </summary>
		public void DestroySprite()
		{
			if (m_parent)
			{
				while (m_parent.transform.childCount > 0)
				{
					// DestroyImmediate detaches the child at once, so childCount drops on every
					// pass. A deferred Destroy would not shrink it, and the loop would not end.
					UnityEngine.Object.DestroyImmediate(m_parent.transform.GetChild(0).gameObject);
				}
			}

			m_item.Clear();
		}

		/// <summary>
		/// 作成
		/// </summary>
		public void CreateItemSprite(bool a_isCurb)
		{
			// 破棄
			DestroySprite();

			m_isCurb = a_isCurb;

			// データ群作成
			int[] keys;
			if (a_isCurb)
			{
				keys = StaticObj.m_inputPath.GetCurbKeys();
			}
			else
			{
				keys = StaticObj.m_inputPath.GetItemKeys();
			}

			foreach (int key in keys)
			{
				DecoObj deco = StaticObj.m_inputPath.GetItem(key);

				// 生成
				GameObject child = NGUITools.AddChild(m_parent, m_prefab);

				// A key whose child or ItemSprite component is missing is left out of m_item, so
				// ZoomScroll and IsTouched skip it.
				if (child)
				{
					// 初期化
					child.name = key.ToString();

					ItemSprite sprite = child.GetComponent("ItemSprite") as ItemSprite;

					if (sprite)
					{
						// データのセットと初期化
						sprite.Init(ref deco, key);
						sprite.SetIcon(1, deco.m_decoRailType);

						// 管理リストに追加
						m_item.Add(key, sprite);
					}
				}
			}

			ZoomScroll();
		}

		/// <summary>
		/// 拡大縮小
		/// </summary>
		public void ZoomScroll()
		{
			// 座標位置の計算
			foreach (KeyValuePair<int, ItemSprite> pair in m_item)
			{
				Track trackType;
				// Centre items use Track.kCenter whatever their m_itemTrack holds.
				if (pair.Value.m_decoObj.m_isCenter)
				{
					trackType = Track.kCenter;
				}
				else
				{
					trackType = (Track)pair.Value.m_decoObj.m_itemTrack;
				}

				Point pos = StaticObj.m_inputPath.GetMapPosOnTrack(pair.Value.m_decoObj.m_isLeft, trackType, pair.Value.m_decoObj.m_vpos, m_isCurb, false);
				pair.Value.MoveMapPos(pos.x, pos.y);
			}
		}

		/// <summary>
		/// 活性化
		/// Transform阻害処理
		/// </summary>
		public void SetActive(bool a_isActive)
		{
			if (m_parent)
			{
				m_parent.SetActive(a_isActive);
			}
		}

		/// <summary>
		/// タッチ判定
		/// タッチ判定はAndroid的には１つのアイコンしか取れないので、できるだけ重ならないように気をつける
		/// また、重なった場合は最初に設定したものを取得するようにする（ランダムではなくする）
		/// </summary>
		public bool IsTouched()
		{
			// フィールドの初期化
			m_touchItemKey = -1;
			double min = Double.MaxValue;

			foreach (KeyValuePair<int, ItemSprite> pair in m_item)
			{
				if (pair.Value.IsTouched())
				{
					// The strict comparison keeps the first sprite found when two have equal
					// TouchLength.
					if (min > pair.Value.TouchLength)
					{
						min = pair.Value.TouchLength;

						m_touchItemKey = pair.Key;
						m_itemX = pair.Value.DiffX;
						m_itemY = pair.Value.DiffY;
					}
				}
			}



			if (m_touchItemKey != -1)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
	}
}
