/*
 * Loads one scenery's rail definition XML, binary height map and terrain XML into the shared
 * StaticObj fields, then derives course lengths, map size and blocked terrain edges from them.
 * Init stores the two source flags, clears the success flags and shared values and creates a fresh
 * height map. Load then stores the scenery index and runs the three loaders in order. Each loader
 * picks a source path, parses it and sets its own flag on success, catching its own exceptions so
 * that one failure does not stop the others.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;

/// <summary>
/// シーナリーのロードクラス
/// </summary>
public partial class LoadScenery
{
	/// <summary>
	/// These success flags are cleared only by Init, so Init must run before each Load or a flag
	/// left over from an earlier scenery stays true.
	/// </summary>
	private bool m_bRailXML;
	private bool m_bHeightBin;
	private bool m_bSceneryXML;

	/// <summary>
	/// m_bSceneryJpegOpen enables the UNC share paths and the extra NGUIDebug logging; m_bPC
	/// enables reading from a folder beside the player executable.
	/// </summary>
	private bool m_bSceneryJpegOpen;
	private bool m_bPC;
	
	/// <summary>
	/// 開発環境
	/// </summary>
	private int[] pathRail =
	{
		0,
		21,
		22,
		41,
		21,
		22,
		41,
		0
	};	
	
	/// <summary>
	/// 開発環境
	/// </summary>
	private int[] pathScenery =
	{
		0,
		21,
		22,
		38,
		21,
		54,
		38,
		0
	}; 

	/// <summary>
	/// 明示的なコンストラクタ
	///  初期化
	/// </summary>
	public LoadScenery()
	{
	}

	/// <summary>
	/// 初期化
	/// </summary>
	public void Init(bool m_bSceneryJpegOpen, bool bPC)
	{
		this.m_bSceneryJpegOpen = m_bSceneryJpegOpen;
		this.m_bPC = bPC;
		
		m_bRailXML = false;
		m_bHeightBin = false;
		m_bSceneryXML = false;

		// シーナリー情報の初期化
		StaticObj.m_sceneryIndex = 0;
		StaticObj.m_homeStraightLength = 0.0;
		StaticObj.m_oneWayStartLength = 0.0;
		StaticObj.m_oneWayGoalLength = 0.0;
		StaticObj.m_oneWayGoalOffset = 0.0;
		StaticObj.m_oneWayStartOffset = 0.0;
		StaticObj.m_loopStartOffset = 0.0;
		StaticObj.m_mapHeight = 0.0;
		StaticObj.m_mapWidth = 0.0;
		StaticObj.m_rail = null;
		StaticObj.m_scenery = null;
		// The height map is created here and filled in place by LoadHeightBin, so Load depends on
		// Init having run first.
		StaticObj.m_heightMap = new Lorvaren.HeightMap();
	}

	/// <summary>
	/// シーナリーロードを実行
	/// </summary>
	public bool Load(int sceneryIndex)
	{
		// The index is stored before the loaders run because each of them reads it back from
		// StaticObj.
		StaticObj.m_sceneryIndex = sceneryIndex;

		// rail_def.xml
		LoadRailXML();

		// heightmap_mobile.bin
		LoadHeightBin();

		// coursemaker.xml
		LoadSceneryXML();

		// All three loaders run even after an earlier one fails; the result is true only when each
		// of them set its flag.
		return m_bRailXML && m_bHeightBin && m_bSceneryXML;
	}


	/// <summary>
	/// 実行フォルダのパスを取得
	/// </summary>
	private string GetExePath()
	{
		// Application.dataPath points inside the player's data folder, so the relative suffix
		// climbs to the folder that holds the application: two levels for the macOS app bundle and
		// one for the Windows data folder.
		string path = Application.dataPath;

	 	if (Application.platform == RuntimePlatform.OSXPlayer)
	 	{
			path += "/../../";
	 		return	path;
	  	}
	 	else if (Application.platform == RuntimePlatform.WindowsPlayer)
	 	{
			path += "/../";
	   		return path;
	 	}

		// Any other platform, including the editor, yields null, which makes the loaders fall back
		// to a Resources asset.
		return null;
	}


	/// <summary>
	/// Loads a Resources asset as T; null when it is missing or of another type.
	/// </summary>
	private T ResourceLoad<T>(string path) where T : UnityEngine.Object
	{
		return Resources.Load(path, typeof(T)) as T;
	}


	/// <summary>
	/// rail_def.xmlをロード
	/// </summary>
	private void LoadRailXML()
	{
		int sceneryIndex = StaticObj.m_sceneryIndex;
		try
		{
			string data = null;
			string railFile = null;

			//  ファイルを開く
            if(m_bSceneryJpegOpen)
            {
                // The source is chosen in this order: the UNC path when m_bSceneryJpegOpen is set
                // and the table entry is above 0, else a file beside the executable on a macOS or
                // Windows player with m_bPC set, else a Resources asset. The table has eight
                // entries, so with the flag set an index outside 0 to 7 throws and the catch
                // leaves the flag false. D3 pads the entry, so 21 becomes 021.
                int pg = pathRail[sceneryIndex];
                if (pg > 0)
                {
                    railFile = "\\\\lorvaren\\dfs\\gt\\gt6\\build\\ps3\\crs\\r" + pg.ToString("D3") + "\\bmf\\rail_def.xml";
                }
            }

            if (railFile == null && m_bPC)
            {
                railFile = GetExePath();
                if (railFile != null)
                {
                    railFile = railFile + "scenery" + sceneryIndex + "/rail_def.xml";
                }
            }

			if (railFile == null)
			{
				// Resources paths omit the extension, so the asset is named rail_def. A missing
				// asset makes ResourceLoad return null, and reading text then throws into the
				// catch.
				railFile = "Files/scenery" + sceneryIndex + "/rail_def";
				
				Debug.Log("Load \"" + railFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + railFile + "\"");
				TextAsset handle = ResourceLoad<TextAsset>(railFile);
				data = handle.text;
			} else {
				Debug.Log("Load \"" + railFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + railFile + "\"");
				StreamReader sr = new StreamReader(railFile, Encoding.GetEncoding("utf-8"));
				data = sr.ReadToEnd();
				sr.Close();
			}
			

			System.IO.TextReader reader = new System.IO.StringReader(data);
			var serializer = new XmlSerializer(typeof(XmlRail.Rail));    //XmlRail名前空間
			StaticObj.m_rail = (XmlRail.Rail)serializer.Deserialize(reader);//m_railに格納する
			
			StaticObj.TrackWidth_AB = StaticObj.m_rail.railDetail.defaultWidth;


			// ストレートの長さを計算する
			if (StaticObj.m_rail.railGroups.Length > 0)
			{
				// Success here needs only one rail group to exist; the sums below are not checked.
				m_bRailXML = true;
				// The sums are cleared again because every matching group adds onto them with +=,
				// so a repeated Load without Init starts from zero.
				StaticObj.m_homeStraightLength = 0.0;
				StaticObj.m_oneWayStartLength = 0.0;
				StaticObj.m_oneWayGoalLength = 0.0;
				StaticObj.m_oneWayGoalOffset = 0.0;
				StaticObj.m_oneWayStartOffset = 0.0;
				StaticObj.m_loopStartOffset = 0.0;

				foreach (var group in StaticObj.m_rail.railGroups)
				{
            		if(m_bSceneryJpegOpen)
						NGUIDebug.Log(group.name);
						
					// Only itemTransition entries are measured; loop and random items merely let
					// the group pass this check.
					if ((group.itemTransition.Length > 0) ||
						(group.itemLoop.Length > 0) ||
						(group.itemRandom.Length > 0))
					{
						if (group.attr == 8)
						{ // ホームストレート
							for (int i = 0; i < group.itemTransition.Length; i++)
							{
								var item = group.itemTransition[i];
								// Each item's uuid is looked up in the dictionary to find the slot
								// of its rail unit; an item whose uuid is absent is skipped and
								// adds no length.
								int index = Array.IndexOf(StaticObj.m_rail.railDictionary.uuid, item.uuid);

								if (index >= 0)
								{
									int slot = StaticObj.m_rail.railDictionary.slot[index];
									var unit = StaticObj.m_rail.railUnits[slot];

									if (unit.checkpoint > 0)
									{
										// The offset is the length before this unit plus its
										// checkpoint, and the last unit with a checkpoint wins.
										// For example, units of 100 m and then 200 m with
										// checkpoint 50 give an offset of 150 and a straight of
										// 300.
										StaticObj.m_loopStartOffset = StaticObj.m_homeStraightLength + unit.checkpoint;
									}

									StaticObj.m_homeStraightLength += unit.unitLength;
								}
							}
                
                			if(m_bSceneryJpegOpen)
								NGUIDebug.Log("home straight:" + StaticObj.m_homeStraightLength.ToString("F1") + "m");
						} 
						else if (group.attr == 15)
						{ // ワンスルー後のスタート
							for (int i = 0; i < group.itemTransition.Length; i++)
							{
								var item = group.itemTransition[i];
								int index = Array.IndexOf(StaticObj.m_rail.railDictionary.uuid, item.uuid);
								
								if (index >= 0)
								{
									int slot = StaticObj.m_rail.railDictionary.slot[index];
									var unit = StaticObj.m_rail.railUnits[slot];
				
									if (unit.checkpoint > 0)
									{
										// This follows the same scheme as the home straight,
										// measured from the start of the one-way start units.
										StaticObj.m_oneWayStartOffset = StaticObj.m_oneWayStartLength + unit.checkpoint;
									}
				
									StaticObj.m_oneWayStartLength += unit.unitLength;
								}
							}
				
                			if(m_bSceneryJpegOpen)
								NGUIDebug.Log("start:" + StaticObj.m_oneWayStartLength.ToString("F1") + "m");
						} 
						else if (group.attr == 16)
						{ //	ワンウェイゴール
							for (int i = 0; i < group.itemTransition.Length; i++)
							{
								var item = group.itemTransition[i];
								int index = Array.IndexOf(StaticObj.m_rail.railDictionary.uuid, item.uuid);
				
								if (index >= 0)
								{
									int slot = StaticObj.m_rail.railDictionary.slot[index];
									var unit = StaticObj.m_rail.railUnits[slot];
				
									// Unlike the other two cases, the length is added first and
									// the offset is the unit's own checkpoint, not a distance from
									// the start of the group.
									StaticObj.m_oneWayGoalLength += unit.unitLength;

									if (unit.checkpoint > 0)
									{
										StaticObj.m_oneWayGoalOffset = unit.checkpoint;
									}
								}
							}
						}
					}
				}

				// A one-way course starts where the one-way start units end on the home straight;
				// the part before them is the dummy (DecoManager lays it as plain rail first).
				StaticObj.m_oneWayDummyLength = StaticObj.m_homeStraightLength - StaticObj.m_oneWayStartLength;

                if(m_bSceneryJpegOpen)
                {
					NGUIDebug.Log("goal:" + StaticObj.m_oneWayGoalLength.ToString("F1") + "m");
					NGUIDebug.Log("oneway goal offset:" + StaticObj.m_oneWayGoalOffset.ToString("F1") + "m");
					NGUIDebug.Log("oneway start offset:" + StaticObj.m_oneWayStartOffset.ToString("F1") + "m");
					NGUIDebug.Log("loop start offset:" + StaticObj.m_loopStartOffset.ToString("F1") + "m");

					NGUIDebug.Log("コーナー閾値:" + StaticObj.m_rail.railDetail.limitCurvature);
					NGUIDebug.Log("連続コーナー閾値:" + StaticObj.m_rail.railDetail.limitContinuousTurn);
					NGUIDebug.Log("曲率限界:" + StaticObj.m_rail.railDetail.maxCurvature);
                }
			} else {
			    if(m_bSceneryJpegOpen)
					NGUIDebug.Log("レールグループが定義されていない！");
			}
		}
    	catch (System.Exception e)
		{
      		// Any failure, such as a missing file, bad XML or an index out of range, is logged and
      		// swallowed. m_rail may already be set even though the method did not finish.
      		Debug.LogError("Exception caught. " + e.Message);
        	if(m_bSceneryJpegOpen)
				NGUIDebug.Log("Exception caught. " + e.Message);
    	}
	}

	/// <summary>
	/// heightmap_mobile.binのロード
	/// </summary>
	private void LoadHeightBin()
	{
		int sceneryIndex = StaticObj.m_sceneryIndex;
		
		try
		{
			BinaryReader reader = null;
			string binFile = null;

			if(m_bSceneryJpegOpen)
			{
				int pg = pathScenery[sceneryIndex];
				if (pg > 0)
				{
					// The height map and the terrain XML both take their folder number from
					// pathScenery, not from pathRail.
					binFile = "\\\\lorvaren\\dfs\\gt\\gt6\\build\\ps3\\crs\\s" + pg.ToString("D3") + "\\bmf\\heightmap_mobile.bin";
				}
			}
			
			if (binFile == null && m_bPC)
			{
				binFile = GetExePath();
				if (binFile != null)
				{
					binFile = binFile + "scenery" + sceneryIndex + "/heightmap_mobile.bin";
				}
			}
			
			if (binFile == null)
			{
				binFile = "Files/scenery" + sceneryIndex + "/heightmap_mobile";
				
				Debug.Log("Load \"" + binFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + binFile + "\"");
	        	
				TextAsset handle = ResourceLoad<TextAsset>(binFile);
				// The false argument makes the memory stream read-only over the asset's bytes.
				MemoryStream ms = new MemoryStream(handle.bytes, false);    // false=>バイナリ読取
				reader = new BinaryReader(ms);
			} else {
				Debug.Log("Load \"" + binFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + binFile + "\"");
					
				FileStream fs = new FileStream(binFile, FileMode.Open, FileAccess.Read);
				reader = new BinaryReader(fs);
			}
			
		 	// m_bHeightBin is only set when HeightMap.Read reports success. The reader is closed
		 	// afterwards, and with it the stream, releasing the file.
		 	if (StaticObj.m_heightMap.Read(reader))
			{
				m_bHeightBin = true;
                if(m_bSceneryJpegOpen)
					NGUIDebug.Log("Height:" + StaticObj.m_heightMap.minElevation.ToString("F1") + " ~ " + StaticObj.m_heightMap.maxElevation.ToString("F1"));
            }
			reader.Close();

		} catch (System.Exception e) {
      		Debug.LogError("Exception caught. " + e.Message);
        	if(m_bSceneryJpegOpen)
				NGUIDebug.Log("Exception caught. " + e.Message);
		}
	}

	
	/// <summary>
	/// coursemaker.xmlのロード
	/// </summary>
	private void LoadSceneryXML()
	{
		int sceneryIndex = StaticObj.m_sceneryIndex;

		try
		{
			string data = null;
			string sceneryFile = null;

			if(m_bSceneryJpegOpen)
			{
	            int pg = pathScenery[sceneryIndex];
	            if (pg > 0)
	            {
					sceneryFile = "\\\\lorvaren\\dfs\\gt\\gt6\\build\\ps3\\crs\\s" + pg.ToString("D3") + "\\bmf\\coursemaker.xml";
				}
			}

			if (sceneryFile == null && m_bPC)
			{
				sceneryFile = GetExePath();
				if (sceneryFile != null)
				{
					sceneryFile = sceneryFile + "scenery" + sceneryIndex + "/coursemaker.xml";
				}
			}

			if (sceneryFile == null)
			{
				sceneryFile = "Files/scenery" + sceneryIndex + "/coursemaker";
				
				Debug.Log("Load \"" + sceneryFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + sceneryFile + "\"");
	        	
				TextAsset handle = ResourceLoad<TextAsset>(sceneryFile);
				data = handle.text;
			} else {
				Debug.Log("Load \"" + sceneryFile + "\"");
            	if(m_bSceneryJpegOpen)
            		NGUIDebug.Log("Load \"" + sceneryFile + "\"");
	        	
	        	StreamReader sr = new StreamReader(sceneryFile, Encoding.GetEncoding("utf-8"));
				data = sr.ReadToEnd();
				sr.Close();
			}
			
			System.IO.TextReader reader = new System.IO.StringReader(data);
			var serializer = new XmlSerializer(typeof(XmlScenery.Scenery));    //XmlScenery名前空間
			StaticObj.m_scenery = (XmlScenery.Scenery)serializer.Deserialize(reader);//m_sceneryに格納する

			m_bSceneryXML = true;

            if(m_bSceneryJpegOpen)
				NGUIDebug.Log("Scenery X:" + StaticObj.m_scenery.Terrain.aabb_min[0].ToString("F1") + " ~ " + StaticObj.m_scenery.Terrain.aabb_max[0].ToString("F1")
					+ "  Z:" + StaticObj.m_scenery.Terrain.aabb_min[1].ToString("F1") + " ~ " + StaticObj.m_scenery.Terrain.aabb_max[1].ToString("F1"));

			// Index 0 of the terrain bounds is X and index 1 is Z, as the log above shows; Z
			// bounds from -500 to 700 give a map height of 1200.
			StaticObj.m_mapHeight = StaticObj.m_scenery.Terrain.aabb_max[1] - StaticObj.m_scenery.Terrain.aabb_min[1];
			StaticObj.m_mapWidth  = StaticObj.m_scenery.Terrain.aabb_max[0] - StaticObj.m_scenery.Terrain.aabb_min[0];


			// 進入禁止エッジを記録
			int maxIndex = StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.attributes.Count;
			// Both collections are rebuilt on every load. attributes and vertexIndices are read at
			// the same index i, with one entry per triangle.
			StaticObj.m_hitEdge = new Dictionary<int, int[]>();
			StaticObj.m_noEntryIndex = new List<int>();
			for (int i = 0; i < maxIndex; i++)
			{
				// Each triangle marked 0x8000 is recorded by index and its three edges are toggled
				// in m_hitEdge. An edge shared by two blocked triangles cancels out, so only the
				// outline of each blocked region remains.
				if (StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.attributes[i] == 0x8000) // 走行不可
				{
					StaticObj.m_noEntryIndex.Add(i);

					int idx0 = StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.vertexIndices[i][0];
					int idx1 = StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.vertexIndices[i][1];
					int idx2 = StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.vertexIndices[i][2];

					InsertEdge(idx0, idx1);
					InsertEdge(idx1, idx2);
					InsertEdge(idx2, idx0);
				}
			}
			
			Debug.Log("#DegugLog StaticObj.m_scenery.TerrainAttr: " +
			          "\nKDTree.nodes.axis.Count:" + StaticObj.m_scenery.TerrainAttr.KDTree.nodes.axis.Count +
			          "\nSurfaceAttrTriangle.attributes.Count:"+ StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.attributes.Count + 
					  "\nSurfaceAttrTriangle.vertexIndices.Count:" + StaticObj.m_scenery.TerrainAttr.SurfaceAttrTriangle.vertexIndices.Count + 
					  "\nVertex.data.Count:" + StaticObj.m_scenery.TerrainAttr.Vertex.data.Count +
					  "\n");

		}
		catch (System.Exception e)
		{
      		Debug.LogError("Exception caught. " + e.Message);
        	if(m_bSceneryJpegOpen)
				NGUIDebug.Log("Exception caught. " + e.Message);
    	}

	}


	/// <summary>
	/// Toggles the undirected edge a–b in m_hitEdge, so the edge is present after an odd number of
	/// calls and absent after an even number. The smaller index goes into the high 16 bits, so (7,
	/// 3) and (3, 7) both give 3 × 65536 + 7 = 196615. Keys stay distinct only while indices are
	/// below 65536, and a negative index leaves the map unchanged.
	/// </summary>
	private void InsertEdge(int a, int b)
	{
		if (a < 0) return;
		if (b < 0) return;
		
		if (a > b)
		{
			int temp = a;
			a = b;
			b = temp;
		}
		
		int key = (a << 16) + b;
		int[] indexPair = { a, b };
		if (!StaticObj.m_hitEdge.ContainsKey(key))
		{
			StaticObj.m_hitEdge.Add(key, indexPair);
		}
		else
		{
			StaticObj.m_hitEdge.Remove(key);
		}
	}
}
