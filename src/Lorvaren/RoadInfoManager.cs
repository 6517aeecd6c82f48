/*
 * Builds NGUI labels that show each road segment's length, plus its radius for corners, for the
 * input path and for the modified path, and places each label at the middle of its segment on the
 * map. Input-path labels are rebuilt from scratch by CreateLabel and repositioned by ZoomScroll.
 * Modified-path labels are pooled under a key made from segment index and type, so
 * CreateModifyInfo reuses them when the segment layout is unchanged and rebuilds them all
 * otherwise. Both sets are children of one container, which DestroyLabel empties along with every
 * pool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

namespace Lorvaren
{
	//===========================
	// コース情報
	//===========================
	public struct RoadInfo
	{
		/// <summary>
		/// Straight or corner; corners also carry a direction, which decides the side a label is
		/// placed on.
		/// </summary>
		public RoadInfoType type;
		public double vBegin;	// 開始位置
		public double vEnd;		// 終了位置
		public double r;		// 半径
		
		public RoadInfo(RoadInfoType argtype, double begin, double end, double radius)
		{
			type = argtype;
			vBegin = begin;
			vEnd = end;
			r = radius;
		}
	}
	//===========================
	// RoadInfoを管理する（第二決勝実装）
	//===========================
	public class RoadInfoManager
	{
		/// <summary>
		/// Every label of both sets is a child of this object, so emptying it removes both.
		/// </summary>
		private GameObject m_uiInfoContainer;				// 挿入先コンテナ
		private GameObject m_uiCornerPrefab;				// RoadInfo(Corner)のPrefab
		private GameObject m_uiStraightPrefab;				// RoadInfo(Straight)のPrefab
		
		private GameObject m_uiCornerModPrefab;			// RoadInfo(Corner)のPrefab
		private GameObject m_uiStraightModPrefab;			// RoadInfo(Straight)のPrefab
		
		// 原点コース情報
		private ReadOnlyCollection<RoadInfo> m_roadInfoList = null;
		/// <summary>
		/// Keyed by index into m_roadInfoList; ZoomScroll looks segments up through these keys, so
		/// the list must be loaded before any keys exist.
		/// </summary>
		private Dictionary<int, GameObject> m_roadInfoOriginArray = new Dictionary<int, GameObject>();	// Poolのためのハッシュ
		
		// 修正コース情報
		private ReadOnlyCollection<RoadInfo> m_modRoadInfoList = null;
		/// <summary>
		/// Keyed by index*2 for straights and index*2+1 for corners, so a segment whose type
		/// changes gets a new key; m_modCacheIDList holds the same keys for the reuse check.
		/// </summary>
		private Dictionary<int, GameObject> m_roadInfoModArray = new Dictionary<int, GameObject>();		// Poolのためのハッシュ
		private List<int> m_modCacheIDList = new List<int>();		// 名前たたきキャッシュ
		
		private int m_latestModID = 1;		// 最後に修正したコース情報の番号
		
		// 修正で１回目に設置した時の曲がるカーブ方向
		private bool m_initRightLeft;

		public RoadInfoManager()
		{
			// Finds the container by its scene path and loads the four label prefabs, then starts
			// from an empty container.
			m_uiInfoContainer = GameObject.Find("UI Root TrackEditor/RootContainer/InfoContainer");
			m_uiCornerPrefab = Resources.Load("Prefabs/CornerInfo", typeof(GameObject)) as GameObject;
			m_uiStraightPrefab = Resources.Load("Prefabs/StraightInfo", typeof(GameObject)) as GameObject;
			
			m_uiCornerModPrefab = Resources.Load("Prefabs/CornerInfoMod", typeof(GameObject)) as GameObject;
			m_uiStraightModPrefab = Resources.Load("Prefabs/StraightInfoMod", typeof(GameObject)) as GameObject;
			DestroyLabel();
		}

		public void DestroyLabel()
		{
			// 原点コース情報削除
			if(m_uiInfoContainer)
			{
				while(m_uiInfoContainer.transform.childCount > 0)
				{
					// DestroyImmediate detaches the child right away, so childCount falls each
					// pass; a deferred Destroy would leave the count unchanged inside this loop.
					UnityEngine.Object.DestroyImmediate(m_uiInfoContainer.transform.GetChild(0).gameObject);
				}
			}
			
			// オブジェクト再利用を考慮して、こちらのPoolも破棄..
			m_roadInfoOriginArray.Clear();
			// Modified-path labels sat in the same container and are already destroyed, so their
			// pool keys are dropped too.
			m_roadInfoModArray.Clear();
			m_modCacheIDList.Clear();
		}

		/// <summary>
		/// 原点コースの情報を生成
		/// </summary>
		/// <seealso cref="Track.GetRoadInfoList"/>
		public void CreateLabel()
		{
			DestroyLabel();		// 更新時は一旦削除
			
			bool isFirst = true;
			// Reset here because the loop below sets it from the first corner it meets.
			m_initRightLeft = false;
			m_latestModID = 1;
			
			// RoadInfoListの取得
			m_roadInfoList = StaticObj.m_inputPath.GetRoadInfoList();
			
			// RoadInfoListを元にラベルを設置していく
			for(int i = 0; i < m_roadInfoList.Count; i++)
			{
				// コーナー/直線判定
				if(m_roadInfoList[i].type == RoadInfoType.STRAIGHT)
				{
					// 直線コース情報
					GameObject obj = NGUITools.AddChild(m_uiInfoContainer, m_uiStraightPrefab);
					if(obj)
					{
						obj.name = "s" + i.ToString();
						
						UILabel uiLabel = obj.GetComponent("UILabel") as UILabel;
						if(uiLabel)
						{
							double length = m_roadInfoList[i].vEnd - m_roadInfoList[i].vBegin;
							// Without a loop course, the first straight is shortened by
							// m_oneWayDummyLength before display.
							if(i == 0 && StaticObj.m_isLoop == false)
							{	// ワンウェイ制覇モードの場合は、折り返し区間までの長さにする
								length -= StaticObj.m_oneWayDummyLength;
							}
							if (UnitManager.isMiles())
							{
								uiLabel.text = UnitManager.getKMeterMiles(length);
							}
							else
							{
								uiLabel.text = UnitManager.getMeterIntFt(length);
							}
						}

						// 一度に作成するのでHashの数字が飛ぶことはない
						m_roadInfoOriginArray.Add(i, obj);
					}
				}
				else
				{
					// カーブコース情報
					if(isFirst == true)
					{
						isFirst = false;
						// The direction of the first corner becomes the starting side for both
						// ZoomScroll and CreateModifyInfo.
						m_initRightLeft = (m_roadInfoList[i].type == RoadInfoType.CORNER_LEFT);	// 入力画面では左リーグ
					}

					GameObject obj = NGUITools.AddChild(m_uiInfoContainer, m_uiCornerPrefab);
					if(obj)
					{
						obj.name = "c" + i.ToString();
						
						// 半径情報
						GameObject rValue = obj.transform.FindChild("r").gameObject;
						UILabel rUILabel = rValue.GetComponent("UILabel") as UILabel;
						if(rUILabel)
						{
							// The radius is rounded to a whole number, so 49.6 is shown as 50 R.
							int tempr = (int)(System.Math.Round(m_roadInfoList[i].r));
							rUILabel.text = tempr.ToString("D") + " R";
						}
						
						// 長さ情報
						GameObject lenValue = obj.transform.FindChild("len").gameObject;
						UILabel lenUILabel = lenValue.GetComponent("UILabel") as UILabel;
						if(lenUILabel)
						{
							double length = m_roadInfoList[i].vEnd - m_roadInfoList[i].vBegin;
							if (UnitManager.isMiles())
							{
								lenUILabel.text = UnitManager.getKMeterMiles(length);
							}
							else
							{
								lenUILabel.text = UnitManager.getMeterIntFt(length);
							}
						}
						
						// 一度に作成するのでHashの数字が飛ぶことはない
						m_roadInfoOriginArray.Add(i, obj);
					}
				}
			}
			
			// Places the new labels right away, since AddChild leaves them at the container's
			// origin.
			ZoomScroll();
		}
		
		/// <summary>
		/// 修正コースの情報を生成
		/// </summary>
		/// <seealso cref="Track.GetRoadInfoList"/>
		public void CreateModifyInfo()
		{
			// Vpos配列の生成がまだ終わっていない場合は終わらせる
			StaticObj.m_modifyPath.CreateVposList();
			// The vpos list and course length must exist before GetRoadInfoList reads the modified
			// path.
			StaticObj.m_modifyPath.SetCourseLength();
			
			// RoadInfoListの取得
			m_modRoadInfoList = StaticObj.m_modifyPath.GetRoadInfoList();
			
			int sumOfElements = 0;

			bool isRemoveData = true;
			// Reuse requires the same segment count and every key present; S,C,S gives keys 0,3,4,
			// and if it becomes S,S,S the key 2 is missing, so everything is rebuilt.
			if(m_modRoadInfoList.Count == m_modCacheIDList.Count)
			{
				for(int i = 0; i < m_modRoadInfoList.Count; i++)
				{
					if(m_modRoadInfoList[i].type == RoadInfoType.STRAIGHT)
					{
						sumOfElements = i * 2;
					}
					else
					{
						sumOfElements = i * 2 + 1;
					}

					if(m_modCacheIDList.Contains(sumOfElements) == false)
					{
						isRemoveData = false;
						break;
					}
				}
			}
			else
			{
				isRemoveData = false;
			}
			
			if(isRemoveData == false)
			{
				// データが異なっていたら、データを削除して作り直す
				foreach(KeyValuePair<int, GameObject> pair in m_roadInfoModArray)
				{
					// Every pooled label is destroyed before the pools are cleared, so none is
					// left in the container without a key.
					UnityEngine.Object.DestroyImmediate(pair.Value);
				}
			
				m_modCacheIDList.Clear();
				m_roadInfoModArray.Clear();
			}
			
			MapVector2 mapPos = new MapVector2();
			GameObject obj = null;
			
			// Placement starts from the side of the input path's first corner.
			bool isRight = m_initRightLeft;
			
			// RoadInfoListを元にラベルを設置していく
			for(int i = 0; i < m_modRoadInfoList.Count; i++)
			{
				// コーナー/直線判定
				if(m_modRoadInfoList[i].type == RoadInfoType.STRAIGHT)
				{
					// 直線コース情報
					sumOfElements = i * 2;
					// An existing label for this key is reused and only its name, text and
					// position are refreshed.
					if(m_roadInfoModArray.ContainsKey(sumOfElements) == true)
					{
						obj = m_roadInfoModArray[sumOfElements];
					}
					else
					{
						obj = NGUITools.AddChild(m_uiInfoContainer, m_uiStraightModPrefab);
						m_modCacheIDList.Add(sumOfElements);
						m_roadInfoModArray.Add(sumOfElements, obj);
					}
					
					if(obj)
					{
						obj.name = "ms" + i.ToString();
						
						UILabel uiLabel = obj.GetComponent("UILabel") as UILabel;
						if(uiLabel)
						{
							double length = m_modRoadInfoList[i].vEnd - m_modRoadInfoList[i].vBegin;
							if (UnitManager.isMiles())
							{
								uiLabel.text = UnitManager.getKMeterMiles(length);
							}
							else
							{
								uiLabel.text = UnitManager.getMeterIntFt(length);
							}
						}
					}
				}
				else
				{
					// カーブコース情報
					sumOfElements = i * 2 + 1;
					if(m_roadInfoModArray.ContainsKey(sumOfElements) == true)
					{
						obj = m_roadInfoModArray[sumOfElements];
					}
					else
					{
						obj = NGUITools.AddChild(m_uiInfoContainer, m_uiCornerModPrefab);
						m_modCacheIDList.Add(sumOfElements);
						m_roadInfoModArray.Add(sumOfElements, obj);
					}
					
					if(obj)
					{
						obj.name = "mc" + i.ToString();
						
						// 半径情報
						GameObject rValue = obj.transform.FindChild("r").gameObject;
						UILabel rUILabel = rValue.GetComponent("UILabel") as UILabel;
						if(rUILabel)
						{
							int tempr = (int)(System.Math.Round(m_modRoadInfoList[i].r));
							rUILabel.text = tempr.ToString("D") + " R";
						}
						
						// 長さ情報
						GameObject lenValue = obj.transform.FindChild("len").gameObject;
						UILabel lenUILabel = lenValue.GetComponent("UILabel") as UILabel;
						if(lenUILabel)
						{
							double length = m_modRoadInfoList[i].vEnd - m_modRoadInfoList[i].vBegin;
							if (UnitManager.isMiles())
							{
								lenUILabel.text = UnitManager.getKMeterMiles(length);
							}
							else
							{
								lenUILabel.text = UnitManager.getMeterIntFt(length);
							}
						}
					}
				}
				
				// UIへの配置
				if(obj)
				{
					// The label sits at the midpoint of the segment's range, e.g. 100 to 300 gives
					// 200.
					double rangeCenter = (m_modRoadInfoList[i].vBegin + m_modRoadInfoList[i].vEnd) * 0.5f;
					if(m_modRoadInfoList[i].type != RoadInfoType.STRAIGHT)
					{
						// Straights keep the side of the nearest preceding corner; before any
						// corner, the starting side is used.
						isRight = (m_modRoadInfoList[i].type == RoadInfoType.CORNER_LEFT);
					}
					
					// 指定位置に修正コースラベルを設置
					Point adjust1 = StaticObj.m_modifyPath.GetMapPosOnTrack(isRight == false, Track.AB, rangeCenter, true, true);
					mapPos.SetMapPos(adjust1.x, adjust1.y);
					
					obj.transform.localPosition = new Vector3((float)mapPos.RootX, (float)mapPos.RootY, 0);
				}
			}
		}
		
		public void ZoomScroll()
		{
			MapVector2 mapPos = new MapVector2();
			
			// 左開始か右開始か
			bool isRight = m_initRightLeft;
			
			// Recomputes every input-path label's position from the current map view; the side
			// rule matches CreateModifyInfo's.
			foreach(KeyValuePair<int, GameObject> pair in m_roadInfoOriginArray)
			{
				int putPos = pair.Key;
				
				double rangeCenter = (m_roadInfoList[putPos].vBegin + m_roadInfoList[putPos].vEnd) * 0.5f;
				if(m_roadInfoList[putPos].type != RoadInfoType.STRAIGHT)
				{
					isRight = (m_roadInfoList[putPos].type == RoadInfoType.CORNER_LEFT);
				}
				
				// 指定位置にコースラベルを設置
				Point adjust1 = StaticObj.m_inputPath.GetMapPosOnTrack(isRight == false, Track.AB, rangeCenter, true, true);
				mapPos.SetMapPos(adjust1.x, adjust1.y);
				pair.Value.transform.localPosition = new Vector3((float)mapPos.RootX, (float)mapPos.RootY, 0);
			}
		}

		public void SetActive(bool isActive)
		{
			if(m_uiInfoContainer)
			{
				m_uiInfoContainer.SetActive(isActive);
			}
		}
	}
}
