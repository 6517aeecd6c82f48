/*
 * Builds, tracks and hit-tests the draggable control point sprites of the course editor.
 * CreateSprite empties the container and adds one sprite per segment end, keyed by segment index,
 * with key 0 disabled; UpdatePos and UpdateAngle then refresh those keys. A touch runs through
 * IsTouched, Selected, Drag and Deselected, which all act on the index stored in m_nTouchIndex.
 * The getters read from that sprite, or return a fallback when none is chosen. m_isEnable lasts
 * across rebuilds and blocks touches while it is false.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Lorvaren
{
    public class ControlPointManager
    {
        /// <summary>
        /// Clears sprites left in the container, so a new manager starts with an empty container
        /// and dictionary.
        /// </summary>
        public ControlPointManager()
        {
            // コースルートウィンドウ
            m_uiRootWindow = GameObject.Find("UI Root TrackEditor/RootContainer/Container");

            // 制御点プレハブ
            m_controlPoint = Resources.Load("Prefabs/ControlPoint", typeof(GameObject)) as GameObject;

            // 作成済み制御点の削除
            DestroySprite();
        }

        private GameObject m_uiRootWindow = null; 
        private GameObject m_controlPoint = null; 
        /// <summary>
        /// Sprites keyed by segment index; after CreateSprite the keys run from 0 to count minus
        /// one.
        /// </summary>
        private Dictionary<int, ControlPointSprite> m_controlPointSprites = new Dictionary<int, ControlPointSprite>();
        private bool m_bDrag = false;
        /// <summary>
        /// Index of the chosen sprite, -1 when none; every per-sprite getter looks it up in the
        /// dictionary first.
        /// </summary>
        private int m_nTouchIndex = -1;
		private bool m_isEnable = true;
        
        // 移動中かどうか
        public bool IsMoving {
            get {
                return m_bDrag; 
            }
        }

        // 作成済み制御点数の取得
        public int GetControlPointCount()
        {
            return m_controlPointSprites.Count;
        }
        
        public void CreateSprite(ref PathData pathData)
        {
            // 制御点の総数
            int index;
            // A loop course gets one point fewer: with m_numSegment 5, a loop makes 4 points and a
            // one-way course makes 5.
            if(StaticObj.m_isLoop)
            {
            	index = pathData.m_numSegment-1;
            }else
            {
            	index = pathData.m_numSegment;
            }
            int max = index;
            
            // 作成済み制御点の削除
            DestroySprite();
            
            // 最初のセグメント取得
            Segment? segment = pathData.GetSegment(0);
            // With no first segment nothing is built, though the old sprites are already gone.
            if(!segment.HasValue) return;
            
            // 制御点表示開始
            for(int i=1; i<=max; i++)
            {
                // 次のセグメント
                Segment? nextsegment = pathData.GetSegment(i);
                
                    // Point i-1 sits at the end of segment i-1 and gets a rotation mark unless
                    // that segment or the next one is straight. Past the last segment only its own
                    // type counts. With CURVE, STRAIGHT, CURVE, points 0 and 1 are unmarked; if no
                    // segment follows, point 2 is marked.
                    if(!nextsegment.HasValue)
                    {
                        // 最後の制御点
                        if(segment.Value.type == Segment.SegmentType.STRAIGHT)
                        {
                            // 回転マーク無
                            MakeSprite(i-1, segment.Value, false);
                        }else{
                            // 回転マーク有
                            MakeSprite(i-1, segment.Value, true);
                        }
                    }else
                    {
                        // 直線・クロソイドに隣接する制御点以外
                        if(segment.Value.type == Segment.SegmentType.STRAIGHT || nextsegment.Value.type == Segment.SegmentType.STRAIGHT)
                        {
                            // 回転マーク無
                            MakeSprite(i-1, segment.Value, false);
                        }else{
                            // 回転マーク有
                            MakeSprite(i-1, segment.Value, true);
                        }
                    }
                
                // 次のセグメントを保持
                segment = nextsegment;
            }

			// 制御点が無効なら制御点を無効化
			if(!m_isEnable)
			{
				// Applies the stored disabled state to the sprites just made.
				Disabled();
			}
        }
        
        public void UpdatePos()
        {
            foreach(KeyValuePair<int, ControlPointSprite> sprite in m_controlPointSprites)
            {
                // 座標更新
                sprite.Value.UpdatePos();
            }
        }

        // パスデータの終位置方向で制御点スプライトの向きを更新する
        public void UpdateAngle(ref PathData pathData)
        {
            // 制御点の総数
    		int index;
            if(StaticObj.m_isLoop)
            {
            	index = pathData.m_numSegment-1;
            }else
            {
            	index = pathData.m_numSegment;
            }
            int max = index;
            
            // 最初のセグメント取得
            Segment? segment = pathData.GetSegment(0);
            // Walks the same indices as CreateSprite and reads the dictionary directly, so it must
            // follow a CreateSprite run with the same segment count and loop setting; each point
            // takes its segment's end angle.
            if(!segment.HasValue) return;

            // 制御点が作成されていない場合
            if(m_controlPointSprites.Count < 1) return;

            // 制御点表示開始
            for(int i=1; i<=max; i++)
            {
                // 次のセグメント
                Segment? nextsegment = pathData.GetSegment(i);

                // 制御点の向きを更新する
                m_controlPointSprites[i-1].UpdateAngle(segment.Value.endAngle);

                // 次のセグメントを保持
                segment = nextsegment;
            }
        }
        
        public void DestroySprite()
        {
            if(m_uiRootWindow)
            {
                // Sprite削除
                while(m_uiRootWindow.transform.childCount > 0)
                {
                    // DestroyImmediate removes the child at once, so childCount falls; a deferred
                    // Object.Destroy would leave it unchanged inside this loop.
                    Object.DestroyImmediate(m_uiRootWindow.transform.GetChild(0).gameObject);
                }
            }
            
            // Spriteインスタンスを削除
            m_controlPointSprites.Clear();
        }

        // 制御点スプライトを作成する
        private void MakeSprite(int no, Segment segment, bool isRotateSprite)
        {
            // Creates the prefab under the container; the object name becomes the segment index.
            GameObject mapObj = NGUITools.AddChild(m_uiRootWindow, m_controlPoint);
            if(mapObj)
            {
                // 制御点名を登録する
                mapObj.name = no.ToString();

                // 制御点の座標作成
                MapVector2 pos = new MapVector2();
                pos.SetMapPos(segment.endPos.x, segment.endPos.y);
                
                // 制御点スプライトを作成する
                ControlPointSprite controlPointSprite = mapObj.GetComponent("ControlPointSprite") as ControlPointSprite;
                // Init gets the screen position from MapVector2, the view and hit sizes, a third
                // size at 72% of the view size (a view size of 50 gives 36), the mark flag and the
                // end angle.
                if(controlPointSprite)
                {
                    // 初期化
                    controlPointSprite.Init(no, pos.RootX, pos.RootY, StaticObj.CONTROL_POINT_VIEW_SIZE, StaticObj.CONTROL_POINT_HIT_SIZE, StaticObj.CONTROL_POINT_VIEW_SIZE * 72d / 100d, isRotateSprite, segment.endAngle);
                    // Point 0 is disabled here, and IsTouched and Enabled both skip it.
                    if(no==0)
                    {
                        // 制御点の座標は無視する対象なので無効化する
                        controlPointSprite.Disabled();
                    }
                    
                    // 制御点スプライトをリストに追加
                    m_controlPointSprites.Add(no, controlPointSprite);
                }
            }
        }

        // タッチ判定
        public bool IsTouched()
        {
            // 選択を外す
            m_nTouchIndex = -1;

            // 無効ならば終了する
			if(!m_isEnable)
			{
				// A disabled manager never reports a touch, and the reset above leaves nothing
				// chosen.
				return false;
			}
    
            // 優先順位の高い物を決める
            double fDataMin = double.MaxValue;

            foreach(KeyValuePair<int, ControlPointSprite> sprite in m_controlPointSprites)
            {
                // 始点ならスルー
                if(sprite.Key == 0) continue;
                
                if(sprite.Value.IsTouched()==true)
                {
                    // Among touched points the one with the smallest TouchLength wins; a later one
                    // with an equal length does not replace it.
                    if(fDataMin > sprite.Value.TouchLength)
                    {
                        fDataMin = sprite.Value.TouchLength;
                        m_nTouchIndex = sprite.Key;
                    }
                }
            }
            
            // 見つかったか
            return m_nTouchIndex != -1;
        }
        
        // 制御点が選択された
        public void Selected()
        {
            // ドラッグなしに変更
            m_bDrag = false;
            
            // Selected clears the drag flag before anything else, so IsMoving stays false until
            // Drag is called.
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                m_controlPointSprites[m_nTouchIndex].Selected();
            }
        }
        
        // 制御点の選択が外された
        public void Deselected()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                m_controlPointSprites[m_nTouchIndex].Deselected();
            }
            
            // 選択を外す
            m_nTouchIndex = -1;
        }
        
        // 制御点のドラッグ
        public void Drag()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                // Compares against the segment count of StaticObj.m_inputPath: with 6 segments,
                // index 5 is the end point.
                bool targetEnd = (m_nTouchIndex == StaticObj.m_inputPath.m_numSegment-1);
                m_controlPointSprites[m_nTouchIndex].Drag(targetEnd);
                
                // ドラッグ中
                m_bDrag = true;
            }
        }
        
        // 全体の制御点有効化
        public void Enabled()
        {
            // 制御点有効フラグ
            m_isEnable = true;
            
            // Point 0 stays disabled even when all others are enabled again.
            foreach(KeyValuePair<int, ControlPointSprite> sprite in m_controlPointSprites)
            {
                // 始点以外の制御点を有効化する
                if(sprite.Key != 0)
                {
                    sprite.Value.Enabled();
                }
            }
        }
        
        // 全体の制御点無効化
        public void Disabled()
        {
            // 制御点無効フラグ
            m_isEnable = false;
            
            foreach(KeyValuePair<int, ControlPointSprite> sprite in m_controlPointSprites)
            {
                sprite.Value.Disabled();
            }
        }
        
        // 端末上の差分登録
        public double GetDeviceX()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetDeviceX();
            }
            // -1 means no point is chosen. GetNewX and GetNewY return 0 instead, which cannot be
            // told apart from a real coordinate without GetSegmentIndex.
            return -1;
        }
        public double GetDeviceY()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetDeviceY();
            }
            return -1;
        }
        public bool IsTouchRotate()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetIsRotate;
            }
            return false;
        }
        
        public bool IsLoop()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].IsLoop();
            }
            return false;
        }
        
        // 選択中の制御点の取得
        public int GetSegmentIndex()
        {
            // -1 when nothing is chosen; otherwise the sprite key, which equals the segment index.
            return m_nTouchIndex;
        }
        
        public double GetNewX()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetMapX();
            }
            return 0;
        }
        
        public double GetNewY()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetMapY();
            }
            return 0;
        }
        
        public double GetDiffAngle()
        {
            if(m_controlPointSprites.ContainsKey(m_nTouchIndex))
            {
                return m_controlPointSprites[m_nTouchIndex].GetDiffAngle();
            }
            return 0;
        }
    }
}
