/*
 * Linear undo history over command objects. Invoke runs a command and, on success, appends its
 * serial to an int history and keeps the object in a dictionary by serial. Undo walks a head index
 * backwards, reversing each entry and appending the reverse with its sign flipped, so undos can
 * themselves be undone. Redo walks forward again and pops those appended entries. A callback hears
 * about every change.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Lorvaren
{
	// Undo(やり直し)システム
	// Singleton項目を始めとした外部参照を減らすため、専用のクラスを作成して組み込んだもの
	public class UndoSys
	{
		//----
		// コマンドの種類
		public enum CommandType
		{
			/// <summary>
			/// Sent by Clear with a null command so listeners can reset.
			/// </summary>
			NULL,		// ダミー

			LAYOUT_MAIN_STRAIGHT,		// レイアウト：メインストレート
			LAYOUT_STRAIGHT,		// レイアウト：直線
			LAYOUT_CURVE,		// レイアウト：カーブ
			LAYOUT_CURVE_WITH_ANGLE,		// レイアウト：角速度指定カーブ
			LAYOUT_MODIFY_MOVE,		// レイアウト：区間を移動
			LAYOUT_MODIFY_ROTATE,		// レイアウト：区間を回転
			LAYOUT_DELETE,		// レイアウト：区間を削除
			LAYOUT_CHANGE_STOC,		// レイアウト：直線を曲線に変更
			LAYOUT_CHANGE_CTOS,		// レイアウト：曲線を直線に変更
			LAYOUT_SPLIT_CURVE,		// レイアウト：カーブを分割
			LAYOUT_SPLIT_STRAIGHT,		// レイアウト：直線を分割
			LAYOUT_FINISH,		// レイアウト：トラック編集終了
			LAYOUT_TIGHT_ON,		// レイアウト：補正オン
			LAYOUT_TIGHT_OFF,		// レイアウト：補正オフ

			DECO_SET_POINT_ITEM,		// デコレーション：ポイント配置アイテムを登録
			DECO_MOVE_ITEM,		// デコレーション：アイテム移動
			DECO_DELETE_ITEM,		// デコレーション：アイテム削除
		}


		private const int MAX_HISTORY = 200;		// コマンド数x2まで履歴に残す
		private const int HISTORY_DELETE_COUNT = 100;		// 履歴がいっぱいになったときには指定個数削除

		// コールバック用デリゲート
		public delegate void CallBack( CommandType type, ICommand item );

		private int m_cindex = 0;		// エントリー
		private CallBack m_callback = null;		// コールバック

		private int[] m_history = new int[MAX_HISTORY];		// 履歴番号（Undo,Redoで正負が反転する）
		/// <summary>
		/// Entries up to the head can be undone next. Redo re-applies the one just after it and
		/// removes one appended reverse from the end each time.
		/// </summary>
		private int m_history_head = -1;		// 終端

		private Dictionary<int, ICommand> m_holder = new Dictionary<int, ICommand>();		// Undo用コマンド収容場所

		/// <summary>
		/// Serials start at 1, so 0 can mean an empty slot and the sign can mark a reversed entry.
		/// </summary>
		private int m_serial = 1;		// コマンド連番

		//---------
		// コンストラクタ
		public UndoSys()
		{
		}
		
		//---------
		// コールバック設定
		public void SetCallBack( CallBack cbFunc )
		{
			m_callback = cbFunc;
		}
		
		//---------
		// Undo実行可能か
		public bool CanUndo()
		{
			if ( m_history_head < 0 ) {
				return false;
			}
			return true;
		}

		//---------
		// Redo実行可能か
		public bool CanRedo()
		{
			if ( m_history_head + 1 >= m_cindex ) {
				return false;
			}
			return true;
		}

		//---------
		// Undoリストをクリアする
		public void Clear()
		{
			System.Array.Clear( m_history, 0, m_history.Length );
			m_history_head = -1;
			m_cindex = 0;

			m_holder.Clear();
			m_serial = 1;

			// 無名イベントを呼び出しておくので、必要に応じて受信してください
			if ( m_callback != null ) {
				m_callback( CommandType.NULL, null );
			}
		}

		//---------
		// コマンドを実行する

		protected bool Invoke( ICommand cmdItem )
		{
			bool retFlg = cmdItem.invoke();
			if ( ! retFlg ) {
				Debug.Log( "コマンド実行に失敗" );
				return false;
			}

			// Undo域を使い切ったら後半部分を前詰めする
			if ( m_cindex >= MAX_HISTORY ) {
				// When the array is full, the older half is dropped and the newer half moved down,
				// so m_cindex 200 becomes 100.
				for ( int ix = 0; ix < HISTORY_DELETE_COUNT; ix++ ) {
					m_history[ix] = m_history[ix+HISTORY_DELETE_COUNT];
				}
				for ( int ix = HISTORY_DELETE_COUNT; ix < MAX_HISTORY; ix++ ) {
					m_history[ix] = 0;
				}
				m_cindex -= HISTORY_DELETE_COUNT;
			}

			m_history[m_cindex++] = m_serial;
			m_history_head = m_cindex -1;

			m_holder.Add( m_serial++, cmdItem );

			// 外部通知
			if ( m_callback != null ) {
				m_callback( cmdItem.GetCommandType(), cmdItem );
			}
			return true;
		}

		//---------
		// 一つ前に戻す

		public bool Undo()
		{
			// 戻す操作が行えない場合は抜ける
			if ( m_history_head < 0 ) {
				return false;
			}

			// 足りなければ履歴を取り出す
			if ( m_cindex >= MAX_HISTORY ) {
				// 前半を捨てられない場合はUndoできない
				if ( m_history_head >= HISTORY_DELETE_COUNT ) {
					// Undo must append an entry, so a full array is compacted first and the head
					// shifts by 100 too. With the head below 100, its entry would be dropped, so
					// undo is refused.
					for ( int ix = 0; ix < HISTORY_DELETE_COUNT; ix++ ) {
						m_history[ix] = m_history[ix+HISTORY_DELETE_COUNT];
					}
					for ( int ix = HISTORY_DELETE_COUNT; ix < MAX_HISTORY; ix++ ) {
						m_history[ix] = 0;
					}
					m_cindex -= HISTORY_DELETE_COUNT;
					m_history_head -= HISTORY_DELETE_COUNT;
				} else {
					return false;
				}
			}

			// A negative entry records an earlier undo, so undoing it runs redo on that command.
			int entryNo = m_history[m_history_head--];
			bool undoFlg = true;
			if ( entryNo < 0 ) {
				entryNo = -entryNo;
				undoFlg = false;
			}

			CommandType type = CommandType.NULL;
			if ( m_holder.ContainsKey( entryNo ) ) {
				if ( undoFlg ) {
					m_holder[entryNo].undo();
				} else {
					m_holder[entryNo].redo();
				}
				type = m_holder[entryNo].GetCommandType();
			} else {
				Debug.Log( "Command key " + entryNo + " is not found." );
				return false;
			}

			// The reverse of what was just done is appended, so it can itself be undone later.
			m_history[m_cindex++] = undoFlg ? -entryNo : entryNo;

			// 外部通知
			if ( m_callback != null ) {
				// After undo and redo, the callback gets the type but a null command, unlike
				// Invoke.
				m_callback( type, null );
			}
			return true;
		}

		//---------
		// 次に進める

		public bool Redo()
		{
			// 戻す操作が行われたあとでないとRedoできない
			if ( m_history_head + 1 >= m_cindex ) {
				return false;
			}

			// Redo re-applies the entry after the head with its recorded sign, then clears the
			// last appended reverse: from [1,2,-2] with head 0, it redoes 2 and leaves [1,2] with
			// head 1.
			int entryNo = m_history[++m_history_head];
			bool redoFlg = true;
			if ( entryNo < 0 ) {
				entryNo = -entryNo;
				redoFlg = false;
			}

			CommandType type = CommandType.NULL;
			if ( m_holder.ContainsKey( entryNo ) ) {
				if ( redoFlg ) {
					m_holder[entryNo].redo();
				} else {
					m_holder[entryNo].undo();
				}
				type = m_holder[entryNo].GetCommandType();
			} else {
				Debug.Log( "Command key " + entryNo + " is not found." );
				return false;
			}

			m_history[--m_cindex] = 0;

			// 外部通知
			if ( m_callback != null ) {
				m_callback( type, null );
			}
			return true;
		}
	}
}
