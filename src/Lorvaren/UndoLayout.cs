/*
 * Entry point for track layout edits. Each method that can add segments first checks
 * GetSegmentRemains against how many segments it adds. It then builds the matching command and
 * hands it to Invoke, which runs it and keeps it for undo. Commands are built before Invoke runs
 * them, which the move and rotate commands rely on to snapshot segments. Move, rotate, delete,
 * change and tight edits skip the room check.
 */
using UnityEngine;

namespace Lorvaren
{
	// レイアウト用コマンド処理
	// レイアウトに関する命令はこのクラスを通して行います
	public class UndoLayout : UndoDeco
	{
		//----
		// メインの直線を作成する
		public bool SetMainStraight( double start_x, double start_y, double end_x, double end_y, bool connect )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// メインストレートは固定長とするため、終点は始点から固定の直線とする
			Point vbegin = new Point( start_x, start_y );
			Point vend = new Point( end_x, end_y );
			// The end is forced to a fixed length along the start-to-end direction: start (0,0),
			// end (3,4) and a length of 100 give (0.6,0.8)×100 + start = (60,80).
			Point vseg = vend.subtract( vbegin ).normalize().scale( StaticObj.m_homeStraightLength ).add( vbegin );
			end_x = vseg.x;
			end_y = vseg.y;
			// コマンドを作って実行する
			CmdMainStraight cmdItem = new CmdMainStraight( UndoSys.CommandType.LAYOUT_MAIN_STRAIGHT, start_x, start_y, end_x, end_y, connect );
			return Invoke( cmdItem );
		}

		//----
		// 直線を作成する
		public bool SetStraight( double end_x, double end_y, bool buildOnly = false )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// コマンドを作って実行する
			CmdStraight cmdItem = new CmdStraight( UndoSys.CommandType.LAYOUT_STRAIGHT, end_x, end_y, buildOnly );
			return Invoke( cmdItem );
		}

		//----
		// カーブを作成する
		public bool SetCurve( double end_x, double end_y )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// コマンドを作って実行する
			CmdCurve cmdItem = new CmdCurve( UndoSys.CommandType.LAYOUT_CURVE, end_x, end_y );
			return Invoke( cmdItem );
		}

		//----
		// 進行角度が指定されたカーブを作成する
		public bool SetCurveWithAngle( double end_x, double end_y, double end_angle, bool buildonly )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// コマンドを作って実行する
			CmdCurveWithAngle cmdItem = new CmdCurveWithAngle( UndoSys.CommandType.LAYOUT_CURVE_WITH_ANGLE, end_x, end_y, end_angle, buildonly );
			return Invoke( cmdItem );
		}

		//----
		// 区間を移動する
		public bool ModifyMove( int index, double end_x, double end_y )
		{
			// コマンドを作って実行する
			CmdModifyMove cmdItem = new CmdModifyMove( UndoSys.CommandType.LAYOUT_MODIFY_MOVE, index, end_x, end_y );
			return Invoke( cmdItem );
		}

		//----
		// 区間を回転する
		public bool ModifyRotate( int index, double diff )
		{
			// コマンドを作って実行する
			CmdModifyRotate cmdItem = new CmdModifyRotate( UndoSys.CommandType.LAYOUT_MODIFY_ROTATE, index, diff );
			return Invoke( cmdItem );
		}

		//----
		// 区間を削除する
		public bool Delete( int index )
		{
			// コマンドを作って実行する
			CmdDelete cmdItem = new CmdDelete( UndoSys.CommandType.LAYOUT_DELETE, index );
			return Invoke( cmdItem );
		}

		//----
		// 直線からカーブに変える
		public bool ChangeStoC( int index )
		{
			// コマンドを作って実行する
			CmdChangeStoC cmdItem = new CmdChangeStoC( UndoSys.CommandType.LAYOUT_CHANGE_STOC, index );
			return Invoke( cmdItem );
		}

		//----
		// カーブから直線に変える
		public bool ChangeCtoS( int index )
		{
			// コマンドを作って実行する
			CmdChangeCtoS cmdItem = new CmdChangeCtoS( UndoSys.CommandType.LAYOUT_CHANGE_CTOS, index );
			return Invoke( cmdItem );
		}

		//----
		// 曲線形状にして座標を補正しない
		public bool TightOff( int index )
		{
			// コマンドを作って実行する
			CmdTightOff cmdItem = new CmdTightOff( UndoSys.CommandType.LAYOUT_TIGHT_OFF, index );
			return Invoke( cmdItem );
		}

		//----
		// 曲線形状にして座標を補正する
		public bool TightOn( int index )
		{
			// コマンドを作って実行する
			CmdTightOn cmdItem = new CmdTightOn( UndoSys.CommandType.LAYOUT_TIGHT_ON, index );
			return Invoke( cmdItem );
		}

		//----
		// カーブを分割する
		public bool SplitCurve( int index )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// コマンドを作って実行する
			CmdSplitCurve cmdItem = new CmdSplitCurve( UndoSys.CommandType.LAYOUT_SPLIT_CURVE, index );
			return Invoke( cmdItem );
		}

		//----
		// 直線を分割する
		public bool SplitStraight( int index )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 2 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}
			// コマンドを作って実行する
			CmdSplitStraight cmdItem = new CmdSplitStraight( UndoSys.CommandType.LAYOUT_SPLIT_STRAIGHT, index );
			return Invoke( cmdItem );
		}

		//----
		// トラック作成を終了する
		public bool Finish( bool isCircle )
		{
			// 空きが無ければ作成しない
			if ( StaticObj.m_inputPath.GetSegmentRemains() < 1 ) {
				Debug.Log( "区間の上限に達した" );
				return false;
			}

			// コマンドを作って実行する
			CmdFinish cmdItem = new CmdFinish( UndoSys.CommandType.LAYOUT_FINISH, isCircle );
			return Invoke( cmdItem );
		}
	}
}
