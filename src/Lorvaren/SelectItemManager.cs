/*
 * Builds the track editor's decoration picker. It scans the loaded rail data for rail units that
 * can be placed and groups them into one ItemData per decoration type. It then creates one UI
 * button per group and answers queries about the selected type. The constructor must call
 * DestroyButton, InitItemData and CreateButton in that order, because the buttons are built from
 * the groups just collected. Both m_items and m_button_items are keyed by m_table[decoRailType],
 * so their sorted key order fixes the button order. Button events change the selection and pass
 * drag start, drag and release on to EditMain, while ToCurbMode and ToItemMode switch between
 * showing the curb button alone and showing every other button, saving and restoring the earlier
 * selection.
 */
using UnityEngine ;
using System.Collections.Generic ;
using System.Text.RegularExpressions ;
using System.Linq ;

namespace Lorvaren
{
	public class SelectItemManager
	{
		/// <summary>
		/// The decoratedRailType values read from the rail data are compared against these. The two
		/// ONE_SIDE values are assigned here to gates placed on one side only, and LIMIT (24) means
		/// nothing is selected.
		/// </summary>
		public enum DECO_RAIL_TYPE : int
		{
			GRASS				= 0	,
			TREE					,
			TREE_GROUP			,
			FLOWER				,
			CACTUS				,
			CACTUS_GROUP		,
			CURB					,
			HOUSE					,
			ROCK					,
			CLIFF					,
			POLE					,
			STREET_LAMP			,	// 街灯
			CIRCUIT_GATE		,	// チケットゲート
			STAND				,	// スタンド
			MARSHAL_POST		,	// マーシャルポスト
			DIAMOND_VISION		,	// ダイヤモンドビジョン
			BANNER				,	// 新規旗
			AUTO_CLIFF			,	// 自動崖
			RALLY_GATE			,	// ラリー用ゲート
			AUDIENCE			,	// 観客
			BILLBOARD			,	// 看板
			TENT				,	// テント
			CIRCUIT_GATE_ONE_SIDE,	// ゲートの片面用
			RALLY_GATE_ONE_SIDE	,	// ゲートの片面用
			LIMIT
		} ;

		private GameObject					m_parentObj		= null	;
		private GameObject					m_button_obj	= null	;
		private EditMain					m_edit			= null	;
		/// <summary>
		/// Set when a rail unit of type CURB is found; ToCurbMode does nothing without it.
		/// </summary>
		private bool						m_exist_curb	= false	;
		/// <summary>
		/// True while only the curb button is enabled; ToItemMode and ToCurbMode act only when this
		/// differs from the mode they switch to.
		/// </summary>
		private bool						m_curb_mode		= false	;
		// セグメントデータとＵＩのボタンを対応させるためのテーブル
		private int[]						m_table			= new int[]
		{
			 0,  1,  2,  3,  4,  5, 23, 12,
			20, 21,  8,  7, 16, 15, 11, 10,
			 6, 22, 18, 14,  9, 13, 17, 19,
		} ;
		/// <summary>
		/// Keyed by m_table[decoRailType], for example CURB (6) gives key 23 and HOUSE (7) gives
		/// key 12. SortedDictionary iterates in key order, which CreateButton uses as the button
		/// order.
		/// </summary>
		private SortedDictionary<int,ItemData>	m_items			= new SortedDictionary<int,ItemData>() ;
		/// <summary>
		/// Uses the same keys as m_items, so m_button_items[m_table[t]] is the button for
		/// decoration type t.
		/// </summary>
		private SortedDictionary<int,ItemButtonSprite>	m_button_items	= new SortedDictionary<int,ItemButtonSprite>() ;
		/// <summary>
		/// The selected item number and decoration type. The type starts at LIMIT so the first
		/// Selected call has no previous button to unhighlight.
		/// </summary>
		private int							m_sel_itemno	= -1 ;
		private int							m_sel_buttonno	= (int)DECO_RAIL_TYPE.LIMIT ;
		/// <summary>
		/// Copy of the selection, saved by ToCurbMode and put back by ToItemMode.
		/// </summary>
		private int							m_sel_itemno2	= -1 ;
		private int							m_sel_buttonno2	= (int)DECO_RAIL_TYPE.LIMIT ;
		/// <summary>
		/// Cleared by DragOut and set by DragOver or Pressed; Dragged copies it into
		/// m_enable_release, which IsEnableRelease exposes.
		/// </summary>
		private bool						m_enable_drag	= true ;
		private bool						m_enable_release= true ;
		/// <summary>
		/// Finds the container that parents the buttons and loads the button prefab. If the
		/// container is not found, DestroyButton and SetActive skip it.
		/// </summary>
		public SelectItemManager( EditMain edit )
		{
			m_edit = edit ;
			m_parentObj = GameObject.Find( "UI Root TrackEditor/RootContainer/SelectItemContainer" ) ;
			m_button_obj = Resources.Load( "Prefabs/ItemButton", typeof( GameObject ) ) as GameObject ;
			// Clearing first removes any buttons left in the container before the data and buttons
			// are rebuilt.
			DestroyButton() ;
			InitItemData() ;
			CreateButton() ;
		}
		public bool			IsEnableRelease				{ get { return m_enable_release ; } }
		public bool			IsExistCurb					{ get { return m_exist_curb   ; } }
		public bool			IsCurbMode					{ get { return m_curb_mode    ; } }

		/// <summary>
		/// Removes every child of the container and empties both dictionaries.
		/// </summary>
		public void DestroyButton()
		{
			if( m_parentObj )
			{
				while( m_parentObj.transform.childCount > 0 )
				{
					// DestroyImmediate removes the child at once, so childCount shrinks on each
					// pass. A deferred destroy would leave the count unchanged, and the loop would
					// never end.
					GameObject.DestroyImmediate( m_parentObj.transform.GetChild( 0 ).gameObject ) ;
				}
			}
			m_items.Clear() ;
			m_button_items.Clear() ;
		}

		/// <summary>
		/// Makes one button per ItemData in key order, numbering them with button_count. It then
		/// selects the lowest-keyed button without switching EditMain's mode and enables every
		/// button except curb.
		/// </summary>
		private void CreateButton()
		{
			int scenery_index = StaticObj.m_sceneryIndex ;
			if( scenery_index > 3 )
			{	// 5-->2 / 4-->1
				scenery_index -= 3 ;
			}
			int button_count = 0 ;
			foreach( KeyValuePair<int,ItemData> item in m_items )
			{
				GameObject obj = NGUITools.AddChild( m_parentObj, m_button_obj ) ;
				if( obj )
				{
					int decoRailType = item.Value.decoRailType ;
					// Example: scenery 5 becomes 2, and a TENT item (21) gets the name 02_021.
					string item_no = string.Format( "{0:D2}_{1:D3}", scenery_index, decoRailType ) ;
					obj.name = item_no ;
					ItemButtonSprite script = obj.GetComponent<ItemButtonSprite>() as ItemButtonSprite ;
					if( script )
					{
						// button_count counts up in key order, and the last argument flags the
						// curb button.
						script.Put( button_count++, decoRailType, item_no, decoRailType == (int)DECO_RAIL_TYPE.CURB ) ;
						script.SetCallBack( Pressed, OnRelease, Dragged, DragOver, DragOut ) ;
						// Add would throw on a repeated key, but each ItemData sits under m_table
						// of its own decoRailType, so every key comes up once.
						m_button_items.Add( m_table[decoRailType], script ) ;
					}
				}
			}
			// 仮のやつを選択する
			KeyValuePair<int,ItemButtonSprite> first = m_button_items.First() ;
			// ObjectID is passed as the button number, which Selected maps through m_table like a
			// decoration type. ignore true keeps EditMain's mode unchanged.
			Selected( 0, first.Value.ObjectID, true ) ;
			// ToItemMode does nothing unless m_curb_mode is set, so the flag is raised to force
			// the pass that disables the curb button. ignore true skips restoring the saved
			// selection, which is still empty.
			m_curb_mode = true ;
			ToItemMode( true ) ;
		}

		// ボタンを押した
		public void Pressed( int itemno, int buttonno )
		{
			// The press both selects the item and starts a drag in EditMain; drag and release are
			// re-enabled for the new gesture.
			Selected( itemno, buttonno ) ;
			m_enable_drag = true ;
			m_enable_release = true ;
			// まずドラッグの開始を告げる
			if( m_edit != null )
			{
				m_edit.OnPressItemDrag() ;
			}
		}
		// ボタンがリリースされたとき(= クリックされたとき)
		public void OnRelease( int itemno, int buttonno )
		{
			// A release ends the drag only when it comes from the selected item; releases from
			// other buttons are ignored.
			if( m_sel_itemno == itemno )
			{	// ボタンを選択していたらドラッグ終了とする
				if( m_edit != null )
				{
					m_edit.OnReleaseItemDrag() ;
				}
			} 
		}
		// ボタンがドラッグされた
		public void Dragged( int itemno, int buttonno )
		{
			// Takes the latest DragOver or DragOut state, so after DragOut, IsEnableRelease reads
			// false until a DragOver or a new press.
			m_enable_release = m_enable_drag ;

			if( m_sel_itemno == itemno )
			{	// ドラッグを開始する
				if( m_edit != null )
				{
					m_edit.OnDragItemDrag() ;
				}
			}
		}
		// 別ボタンの上にきた
		public void DragOver( int itemno, int buttonno )
		{
			m_enable_drag = true ;
		}
		// 別ボタンの上から外れた
		public void DragOut( int itemno, int buttonno )
		{
			m_enable_drag = false ;
		}

		/// <summary>
		/// Unhighlights the previous button, highlights the new one through m_table and passes the
		/// item number to EditMain. Unless ignore is set, it also switches EditMain to curb mode
		/// for the curb type or to AB track mode otherwise, then calls TrackOn.
		/// </summary>
		private void Selected( int itemno, int buttonno, bool ignore = false )
		{
			if( m_sel_buttonno != (int)DECO_RAIL_TYPE.LIMIT )
			{
				// Skipped only while m_sel_buttonno still holds LIMIT, which has no entry in
				// m_table.
				m_button_items[m_table[m_sel_buttonno]].Deselected() ;
			}
			m_sel_itemno = itemno ;
			m_sel_buttonno = buttonno ;
			m_button_items[m_table[m_sel_buttonno]].Selected() ;
			m_edit.SetItemName( m_sel_itemno ) ;

			// ignore が true のときはモード切替を行わない
			if( !ignore && m_edit != null )
			{
				if( buttonno == (int)DECO_RAIL_TYPE.CURB )
				{
					m_edit.ButtonToCurbMode() ;
				}
				else
				{	// 縁石以外が選ばれたらABトラックモードに遷移
					m_edit.ButtonToABTrackMode() ;
				}
				m_edit.TrackOn() ;	// なんかトラックをOnにしないといけないらしい
			}
		}

		/// <summary>
		/// Returns the selected decoration type, not a button position.
		/// </summary>
		public int SelectedDecoRailType()
		{
			return m_sel_buttonno ;
		}

		// ゲート系が選択されているか
		public bool IsConnectiveDecoRailType
		{
			// The one-sided gate types do not count here, so a gate placed on one side only gives
			// false.
			get
			{
				return ( ( m_sel_buttonno == (int)DECO_RAIL_TYPE.CIRCUIT_GATE ) ||
						 ( m_sel_buttonno == (int)DECO_RAIL_TYPE.RALLY_GATE ) ) ;
			}
		}

		public double GetItemLength()
		{
			return GetItemLength( m_sel_buttonno ) ;
		}

		/// <summary>
		/// buttonno is a decoration type from 0 to 23, mapped through m_table. A type with no rail
		/// units gives 0.0; otherwise the result is the length of the first unit seen for that
		/// type.
		/// </summary>
		public double GetItemLength( int buttonno )
		{
			int scenery_index = m_table[buttonno] ;
			if( m_items.ContainsKey( scenery_index ) )
			{
				return m_items[scenery_index].itemLength ;
			}
			return 0.0 ;
		}

		// 観客数を返す
		public int GetCrowdCount()
		{
			return GetCrowdCount( m_sel_buttonno ) ;
		}

		// 観客数を返す
		public int GetCrowdCount( int buttonno )
		{
			// The crowd count comes from the first rail unit of the type; 0 when the type has no
			// units.
			int scenery_index = m_table[buttonno] ;
			if( m_items.ContainsKey( scenery_index ) )
			{
				return m_items[scenery_index].crowdCount ;
			}
			return 0 ;
		}

		public uint GetTrack()
		{
			return GetTrack( m_sel_buttonno ) ;
		}

		/// <summary>
		/// Returns the possibleTrack bit set of the type, or 0 when the type has no units.
		/// </summary>
		public uint GetTrack( int buttonno )
		{
			int scenery_index = m_table[buttonno] ;
			if( m_items.ContainsKey( scenery_index ) )
			{
				return m_items[scenery_index].possibleTrack ;
			}
			return 0 ;
		}

		/// <summary>
		/// Returns a random index into railUnits for the type, track kind and side, where leftCliff
		/// picks the left list. Returns -1 when the type has no units or track is not A, B, AB or
		/// CURB.
		/// </summary>
		public int GetRandomRailUnit( bool leftCliff, int buttonno, Track track )
		{
			int N = -1 ;
			int scenery_index = m_table[buttonno] ;
			if( m_items.ContainsKey( scenery_index ) )
			{
				if( track == Track.A )
				{
					N = m_items[scenery_index].GetRandomA( leftCliff ) ;
				}
				else if( track == Track.B )
				{
					N = m_items[scenery_index].GetRandomB( leftCliff ) ;
				}
				else if( track == Track.AB )
				{
					N = m_items[scenery_index].GetRandomAB( leftCliff ) ;
				}
				else if( track == Track.CURB )
				{
					N = m_items[scenery_index].GetRandomCurb( leftCliff ) ;
				}
			}
			return N ;
		}

		// レールユニットから使用可能なアイテムをリストアップする
		private void InitItemData()
		{
			// Without rail data the method stops and both dictionaries stay empty.
			if( StaticObj.m_rail == null )
			{
				Debug.LogError( "Need XmlRail" ) ;
				return ;
			}

			// Slots 0, 1 and 2 on each side are filled from item names ending _F, _M and _B. They
			// are reset so uuids from earlier rail data do not carry over.
			for( int N=0 ; N<3 ; N++ )
			{
				StaticObj.m_arrUuidCliffLeft[N] = (ulong)0 ;
				StaticObj.m_arrUuidCliffRight[N] = (ulong)0 ;
			}

			// 念のためグループタグの中身も調べる
			foreach( XmlRail.RailGroup group in StaticObj.m_rail.railGroups )
			{
				int isCliff = -1 ;
				// A group with attr 14 fills the left slots and one with attr 13 fills the right;
				// other groups are not read.
				if( group.attr == 14 )
				{
					isCliff = 0 ;
				}
				else if( group.attr == 13 )
				{
					isCliff = 1 ;
				}
				if( isCliff >= 0 )
				{
					// Items from the left, right and transition lists all go to the same side's
					// slots, and a later match for the same suffix overwrites an earlier one.
					for( int N=0 ; N<group.itemLeft.Length ; N++ )
					{
						int pos = CheckPos( ref group.itemLeft[N] ) ;
						if( pos >= 0 )
						{
							if( isCliff == 0 )
							{
								StaticObj.m_arrUuidCliffLeft[pos] = group.itemLeft[N].uuid ;
							}
							else
							{
								StaticObj.m_arrUuidCliffRight[pos] = group.itemLeft[N].uuid ;
							}
						}
					}
					for( int N=0 ; N<group.itemRight.Length ; N++ )
					{
						int pos = CheckPos( ref group.itemRight[N] ) ;
						if( pos >= 0 )
						{
							if( isCliff == 0 )
							{
								StaticObj.m_arrUuidCliffLeft[pos] = group.itemRight[N].uuid ;
							}
							else
							{
								StaticObj.m_arrUuidCliffRight[pos] = group.itemRight[N].uuid ;
							}
						}
					}
					for( int N=0 ; N<group.itemTransitionDeco.Length ; N++ )
					{
						int pos = CheckPos( ref group.itemTransitionDeco[N] ) ;
						if( pos >= 0 )
						{
							if( isCliff == 0 )
							{
								StaticObj.m_arrUuidCliffLeft[pos] = group.itemTransitionDeco[N].uuid ;
							}
							else
							{
								StaticObj.m_arrUuidCliffRight[pos] = group.itemTransitionDeco[N].uuid ;
							}
						}
					}
				}
			}

			for( int N=0 ; N<StaticObj.m_rail.railUnits.Length ; N++ )
			{
				XmlRail.RailUnit railUnit = StaticObj.m_rail.railUnits[N] ;
				// 配置先がないものは除外する
				if( railUnit.dispositionType[0] == 0 && railUnit.dispositionType[1] == 0 )
				{
					continue ;
				}

				// decortedRailType の変換
				int decoRailType = railUnit.decoratedRailType ;
				// A gate with one zero side becomes its ONE_SIDE type, so it gets a separate entry
				// and button and IsConnectiveDecoRailType ignores it.
				if( railUnit.dispositionType[0] == 0 || railUnit.dispositionType[1] == 0 )
				{	// 片側だけ
					if( decoRailType == (int)DECO_RAIL_TYPE.CIRCUIT_GATE )
					{
						decoRailType = (int)DECO_RAIL_TYPE.CIRCUIT_GATE_ONE_SIDE ;
					}
					else if ( decoRailType == (int)DECO_RAIL_TYPE.RALLY_GATE )
					{
						decoRailType = (int)DECO_RAIL_TYPE.RALLY_GATE_ONE_SIDE ;
					}
				}
				// -->UIのボタン数を増やしたくないので変換処理を増やす
				if( StaticObj.m_sceneryIndex == 1 ||
					StaticObj.m_sceneryIndex == 2 ||
					StaticObj.m_sceneryIndex == 4 ||
					StaticObj.m_sceneryIndex == 5 )
				{	// 特定のシーナリーでは、家でなく、テントにする
					// In sceneries 1, 2, 4 and 5, houses are filed as TENT and share the tent
					// entry.
					if( decoRailType == (int)DECO_RAIL_TYPE.HOUSE )
					{
						decoRailType = (int)DECO_RAIL_TYPE.TENT ;
					}
				}

				// typeが新規のもの 
				if( decoRailType == (int)DECO_RAIL_TYPE.AUTO_CLIFF )
				{
					// AUTO_CLIFF units make no item. Their nonzero disposition value goes to
					// StaticObj.m_autoCliffTrack, and the right side wins when both sides are set.
					for( int side=0 ; side<2 ; side++ )
					{	// インデックスに入れるのは他と違うので特殊処理
						if( railUnit.dispositionType[side] != 0 )
						{
							StaticObj.m_autoCliffTrack = railUnit.dispositionType[side] ;
						}
					}
				}
				else
				{
					// 崖の前後ユニットは除外する
					if( railUnit.uuid == StaticObj.m_arrUuidCliffLeft[0] ){	continue ; }
					if( railUnit.uuid == StaticObj.m_arrUuidCliffLeft[2] ){	continue ; }
					if( railUnit.uuid == StaticObj.m_arrUuidCliffRight[0] ){continue ; }
					if( railUnit.uuid == StaticObj.m_arrUuidCliffRight[2] ){continue ; }

					// デコレールの長さ
					double decoRailLength = railUnit.unitLength ;
					// Units whose uuid sits in slot 0 or 2 were skipped above. A unit in slot 1
					// counts at twice its length, so 25.0 becomes 50.0.
					if( railUnit.uuid == StaticObj.m_arrUuidCliffLeft[1] ||
						railUnit.uuid == StaticObj.m_arrUuidCliffRight[1] )
					{
						decoRailLength = decoRailLength + decoRailLength ;
					}
					// Units of the same type after conversion merge into one ItemData. A length
					// that differs from the first is only logged, and the stored length stays as
					// it was.
					int trackTableIndex = m_table[decoRailType] ;
					if( m_items.ContainsKey( trackTableIndex ) )
					{
						if( m_items[trackTableIndex].AddItem( ref railUnit.dispositionType, decoRailLength, N ) )
						{
							Debug.LogWarning( "Item length is not the same!  index:" + N + " decoratedRailType:" + decoRailType + " length:" + decoRailLength ) ;
						}
					}
					else
					{	// 見つからないので新規作成
						// N, the unit's index in railUnits, is the value GetRandomRailUnit later
						// returns.
						ItemData item = new ItemData( ref railUnit.dispositionType, decoRailLength, N, decoRailType, railUnit.crowdCount ) ;
						m_items.Add( trackTableIndex, item ) ;
						if( decoRailType == (int)DECO_RAIL_TYPE.CURB )
						{	// 縁石必須
							m_exist_curb = true ;
						}
					}
				}
			}
		}

		/// <summary>
		/// Holds rail-unit indices split by side: AddItem puts side 0 in the left list and any
		/// other side in the right.
		/// </summary>
		private class ItemRailData
		{	// リストに格納されているのはすべてレールデータ配列のインデックス
			public List<int> railUnitIndexLeft	= new List<int>() ;
			public List<int> railUnitIndexRight	= new List<int>() ;

			public ItemRailData()
			{
			}

			public void AddItem( int index, int N )
			{
				if( index == 0 )
				{
					railUnitIndexLeft.Add( N ) ;
				}
				else
				{
					railUnitIndexRight.Add( N ) ;
				}
			}

			/// <summary>
			/// Picks evenly from one side's list; with int bounds, Random.Range excludes the upper
			/// bound. An empty list has no entry to return, and possibleTrack records which lists
			/// hold entries.
			/// </summary>
			public int GetRandom( bool leftCliff )
			{
				if( leftCliff )
				{
					return railUnitIndexLeft[Random.Range( 0, railUnitIndexLeft.Count )] ;
				}
				else
				{
					return railUnitIndexRight[Random.Range( 0, railUnitIndexRight.Count )] ;
				}
			}
		}

		// 各アイテムの格納
		private class ItemData
		{
			/// <summary>
			/// One per decoration type: the type, its length, its crowd count, its track bit set
			/// and four side-split index lists, one for each disposition kind.
			/// </summary>
			public int				decoRailType ;
			public double			itemLength ;	// 他が必ず同じ長さかどうか分からない以上…
			public int				crowdCount ;	// 必要な観客数
			public uint				possibleTrack ;	// 可能なトラック	左 A:1 B:2 AB:4 / 右 A:8 B:16 AB:32 / 縁石 左:64 右:128
			public ItemRailData		trackA		= new ItemRailData() ;
			public ItemRailData		trackB		= new ItemRailData() ;
			public ItemRailData		trackAB		= new ItemRailData() ;
			public ItemRailData		trackCurb	= new ItemRailData() ;

			/// <summary>
			/// crowdCount starts at 0, so only a positive value is stored. Later units of the same
			/// type do not change it.
			/// </summary>
			public ItemData( ref int[] disposition, double length, int itemNo, int decoType, int crowdCount )
			{
				this.decoRailType	= decoType ;
				this.itemLength = length ;
				if( this.crowdCount < crowdCount ){	this.crowdCount = crowdCount ; }
				AddItem( ref disposition, length, itemNo ) ;
			}
			// ランダムな分類を持ってくる
			public int GetRandomA( bool leftCliff )
			{
				return trackA.GetRandom( leftCliff ) ;
			}
			// ランダムな分類を持ってくる
			public int GetRandomB( bool leftCliff )
			{
				return trackB.GetRandom( leftCliff ) ;
			}
			// ランダムな分類を持ってくる
			public int GetRandomAB( bool leftCliff )
			{
				return trackAB.GetRandom( leftCliff ) ;
			}
			// ランダムな分類を持ってくる
			public int GetRandomCurb( bool leftCliff )
			{
				return trackCurb.GetRandom( leftCliff ) ;
			}

			// アイテムを追加する
			public bool AddItem( ref int[] disposition, double length, int itemNo )
			{
				// Returns true when the new length differs from the stored one; the stored length
				// is left unchanged.
				bool ret = false ;
				if( this.itemLength != length )
				{	// 長さが違う問題
					ret = true ;
				}
				// N is the side, 0 for left and 1 for right. Disposition 1 means curb, 2 means A,
				// 3 means B and 4 means AB; any other value, including 0, adds nothing.
				for( int N=0 ; N<2 ; N++ )
				{
					switch( disposition[N] )
					{
					case 1: trackCurb.AddItem( N, itemNo ) ;break ;
					case 2: trackA.AddItem( N, itemNo ) ;break ;
					case 3: trackB.AddItem( N, itemNo ) ;break ;
					case 4: trackAB.AddItem( N, itemNo ) ;break ;
					}
				}
				// 可能なトラック
				if( trackA.railUnitIndexLeft.Count > 0 )
				{
					// Bits are only ever set, never cleared, and cover every unit added so far.
					// For example, one unit with disposition {2,4} sets 0x01 and 0x20, giving 33.
					possibleTrack |= 0x00000001 ;
				}
				if( trackA.railUnitIndexRight.Count > 0 )
				{
					possibleTrack |= 0x00000008 ;
				}
				if( trackB.railUnitIndexLeft.Count > 0 )
				{
					possibleTrack |= 0x00000002 ;
				}
				if( trackB.railUnitIndexRight.Count > 0 )
				{
					possibleTrack |= 0x00000010 ;
				}
				if( trackAB.railUnitIndexLeft.Count > 0 )
				{
					possibleTrack |= 0x00000004 ;
				}
				if( trackAB.railUnitIndexRight.Count > 0 )
				{
					possibleTrack |= 0x00000020 ;
				}
				if( trackCurb.railUnitIndexLeft.Count > 0 )
				{
					possibleTrack |= 0x00000040 ;
				}
				if( trackCurb.railUnitIndexRight.Count > 0 )
				{
					possibleTrack |= 0x00000080 ;
				}

				return ret ;
			}
		}

		// 該当する項目を探す
		private int CheckPos( ref XmlRail.RailGroupItem item )
		{
			// Classifies a group item by the end of its name: _F gives 0, _M gives 1, _B gives 2
			// and any other ending gives -1.
			Regex f = new Regex(".*_F$") ;
			Regex m = new Regex(".*_M$") ;
			Regex b = new Regex(".*_B$") ;
			if( f.IsMatch( item.name ) )
			{
				return 0 ;
			}
			else if( m.IsMatch( item.name ) )
			{
				return 1 ;
			}
			else if( b.IsMatch( item.name ) )
			{
				return 2 ;
			}
			return -1 ;
		}

		/// <summary>
		/// Shows or hides the whole button container.
		/// </summary>
		public void SetActive( bool enable )
		{
			if( m_parentObj )
			{
				m_parentObj.SetActive( enable ) ;
			}
		}

		// アイテムモードにする
		public void ToItemMode( bool ignore = false )
		{
			// Acts only when leaving curb mode: it disables the curb button and enables all
			// others.
			if( m_curb_mode )
			{
				m_curb_mode = false ;
				if( !ignore )
				{	// 選択ステートを戻す
					// Puts back the selection saved by ToCurbMode and selects it again, which
					// switches EditMain's mode to suit that type.
					m_sel_itemno	= m_sel_itemno2 ;
					m_sel_buttonno	= m_sel_buttonno2 ;
					Selected( m_sel_itemno, m_sel_buttonno ) ;
				}
				foreach( KeyValuePair<int,ItemButtonSprite> button in m_button_items )
				{
					if( button.Value.ObjectID == (int)DECO_RAIL_TYPE.CURB )
					{
						button.Value.Disable() ;
					}
					else
					{
						button.Value.Enable() ;
					}
				}
			}
			return ;
		}

		// 縁石モードにする
		public void ToCurbMode()
		{
			// Needs at least one curb unit and does nothing if curb mode is already on. The
			// current selection is saved before the curb button is selected.
			if( m_exist_curb && !m_curb_mode )
			{
				m_curb_mode = true ;	// stateでチェックしているのでフラグ操作を先に
				m_sel_buttonno2 = m_sel_buttonno ;
				m_sel_itemno2 = m_sel_itemno ;	// こちらでいいのだ
				foreach( KeyValuePair<int,ItemButtonSprite> button in m_button_items )
				{
					if( button.Value.ObjectID == (int)DECO_RAIL_TYPE.CURB )
					{
						button.Value.Enable() ;
						// Selected runs without ignore, so EditMain switches to curb mode;
						// ObjectType is passed as the item number.
						Selected( button.Value.ObjectType, button.Value.ObjectID ) ;
					}
					else
					{
						button.Value.Disable() ;
					}
				}
			}
			return ;
		}

		/// <summary>
		/// These forward to the handlers above under On-prefixed names; OnRelease needs no wrapper
		/// because it is the handler itself.
		/// </summary>
		public void	OnPress( int itemno, int buttonno ){ Pressed( itemno, buttonno ) ; }
		public void	OnDrag( int itemno, int buttonno ){ Dragged( itemno, buttonno ) ; }
		public void	OnDragOver( int itemno, int buttonno ){ DragOver( itemno, buttonno ) ; }
		public void	OnDragOut( int itemno, int buttonno ){ DragOut( itemno, buttonno ) ; }
	}
}
