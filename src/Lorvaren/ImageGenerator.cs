/*
 * Renders a route of Segment records into a Texture2D. GetThumbnail draws it on transparency with
 * a start marker, and GetImage draws it over a solid background. Both first rewrite the static
 * sizes, colours and widths, so the settings of the latest call apply to every instance. Store
 * then turns the segments into a PathList of straights and arcs laid end to end and grows a
 * bounding box as it goes. Draw maps each path to pixels through Scale and rasterises it into up
 * to three layer textures. Blend then composites those layers with an alpha "over" rule.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

namespace Lorvaren
{
    public class ImageGenerator
    {
        /// <summary>
        /// Both public methods rewrite these sizes. Every draw routine also uses THUMB_HEIGHT to
        /// flip y when it writes a pixel.
        /// </summary>
        public static int THUMB_WIDTH = 648;  // サムネイルサイズ(横幅)
        public static int THUMB_HEIGHT = 648; // サムネイルサイズ(縦幅)
        /// <summary>
        /// Margin in pixels on each side. A 648 pixel thumbnail leaves 448 pixels for the route's
        /// extent.
        /// </summary>
        private static int MERGIN = 100;       // 余白
        private static Color BACK_COLOR = new Color32(0x00, 0x00, 0x00, 0x00);  // 背景色(RGB)
        /// <summary>
        /// Draw uses this as the colour of the wide frame stroke and its end caps.
        /// </summary>
        private static Color BACK_COLOR2 = new Color32(0x00, 0x00, 0x00, 0x7f);  // 背景色(RGB)
        /// <summary>
        /// Draw uses this as the colour of the inner layer.
        /// </summary>
        private static Color DESIGN_COLOR = new Color32(0x00, 0x00, 0x00, 0x7f);  // 背景色(RGB)
        /// <summary>
        /// Draw uses this as the colour of the thin design stroke.
        /// </summary>
        private static Color LINE_COLOR = new Color32(0xc8, 0xc8, 0xc8, 0xff); // 線色(RGB)
        /// <summary>
        /// Full stroke width in pixels. Store also pads the bounding box by this amount, in the
        /// units of the segment positions.
        /// </summary>
        private static int m_PathWidth = 28;           // 線の太さ
        /// <summary>
        /// Neither public method resets this value.
        /// </summary>
        private static int m_PathIcnWidth = 6;           // アイコン情報線の太さ
        private static int m_PathDesignWidth = 6;           // デザイン指定線の太さ
        private static int MARKER_SCALE = 80;               // マーカーサイズスケール

        private FileStream sw;
        /// <summary>
        /// Pixels per route unit, the smaller of the two axis factors. Only GetImage sets it.
        /// </summary>
        public double CurrentScale;

        ///<summary>パスリスト</summary>
        class PathList : List<Path> {
            /// <summary>
            /// Bounding box of all stored paths in route units, padded by m_PathWidth at the end of
            /// Store.
            /// </summary>
            public Point Max;
            public Point Min;
        };

        ///<summary>パス情報（直線＆曲線）</summary>
        private class Path
        {
            /// <summary>
            /// For straights only IsArc, the two positions and the two angles are set. CenterPos,
            /// Radius and IsClockwise keep their defaults.
            /// </summary>
            public bool IsArc;
            public Point BeginPos;
            public Point EndPos;
            public Point CenterPos;
            public double Radius;
            public double BeginAngle;
            public double EndAngle;
            public bool IsClockwise;
        };

        void Log(string mes) {
        }

        /***********************
         * サムネイル画像取得 
         ***********************/
        public Texture2D GetThumbnail(int nCount, Segment[] pSegments, Dictionary<int, CurveData> curveData) {
            // These statics are reset because GetImage overwrites them. m_PathIcnWidth and
            // MARKER_SCALE are left as they are.
            THUMB_WIDTH = 648;  // サムネイルサイズ(横幅)
            THUMB_HEIGHT = 648; // サムネイルサイズ(縦幅)
            BACK_COLOR = new Color32(0x00, 0x00, 0x00, 0x00);  // 背景色(RGB)
            LINE_COLOR = new Color32(0xc8, 0xc8, 0xc8, 0xff);  // 線色(RGB)
            BACK_COLOR2 = new Color32(0x00, 0x00, 0x00, 0x7f);  // 背景色(RGB)
            m_PathWidth = 28;           // 線の太さ
            m_PathDesignWidth = 6;           // デザイン指定線の太さ

            // パスリスト作成
            PathList list = new PathList();
            Store(list, nCount, pSegments, curveData);

            // 画像作成
            Texture2D texture_frame = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // 線を描くレイヤー
            Texture2D texture_inner = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // 線の中身を描くレイヤー
            Texture2D texture_design = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // デザインを描くレイヤー
            Clear(ref texture_frame, BACK_COLOR);
            Clear(ref texture_inner, BACK_COLOR);
            Clear(ref texture_design, BACK_COLOR);
            Draw(list, ref texture_frame, ref texture_inner, ref texture_design);
            Blend(ref texture_inner, ref texture_frame);
            Blend(ref texture_design, ref texture_frame);

            // 始点表示
            Path path = Scale(list, list[0]);
            // The marker is rotated by the first path's BeginAngle. For a straight that angle is
            // the heading minus π/2.
            PutMarker(path.BeginPos, path.BeginAngle, ref texture_frame);

            // The two helper layers are freed here. The caller owns the returned frame texture.
            GameObject.Destroy(texture_inner);
            GameObject.Destroy(texture_design);

            return texture_frame;
        }

        /**********************
         * 画像取得 
         **********************/
        public Texture2D GetImage(int nCount, Segment[] pSegments, Dictionary<int, CurveData> curveData) {
            // 部品スプライト用
            THUMB_WIDTH = 1000;  // サムネイルサイズ(横幅)
            // At 1000 pixels square with MERGIN 100, the route is fitted into 800 pixels.
            THUMB_HEIGHT = 1000; // サムネイルサイズ(縦幅)
            BACK_COLOR = new UnityEngine.Color32(0xeb, 0xeb, 0xeb, 0xff); // 背景色(RGB)
            LINE_COLOR = new UnityEngine.Color32(0xe6, 0x8f, 0xa2, 0xff); // 線色(RGB)
            BACK_COLOR2 = new UnityEngine.Color32(0xe6, 0x8f, 0xa2, 0xcc);  // 背景色(RGB)
            m_PathWidth = 13;  // 線の太さ
            m_PathDesignWidth = 3;           // デザイン指定線の太さ

            // パスリスト作成
            PathList list = new PathList();
            Store(list, nCount, pSegments, curveData);

            // 画像作成
            // スケーリング
            double fScaleX = (double)(THUMB_WIDTH - MERGIN * 2) / (list.Max.x - list.Min.x);
            double fScaleY = (double)(THUMB_HEIGHT - MERGIN * 2) / (list.Max.y - list.Min.y);
            CurrentScale = fScaleX > fScaleY ? fScaleY : fScaleX;

            Texture2D tex = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // 所属するレイヤー
            Texture2D texture_frame = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // 線を描くレイヤー
            // Left null so that Draw skips the inner layer for this image.
            Texture2D texture_inner = null;  // 線の中身を描くレイヤー
            Texture2D texture_outlet = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);  // デザインを描くレイヤー
            // Only tex gets the opaque background. The stroke layers start fully transparent so
            // they can be blended onto it.
            Clear(ref tex, BACK_COLOR);
            Clear(ref texture_frame, new Color32(0x00, 0x00, 0x00, 0x00));
            Clear(ref texture_outlet, new Color32(0x00, 0x00, 0x00, 0x00));
            // texture_outlet is passed in the design slot, so it receives the thin LINE_COLOR
            // stroke.
            Draw(list, ref texture_frame, ref texture_inner, ref texture_outlet);
            Blend(ref texture_outlet, ref texture_frame);
            // The thin stroke is blended onto the frame first, then the combined frame onto the
            // background.
            Blend(ref texture_frame, ref tex);

            GameObject.Destroy(texture_frame);
            if (texture_inner != null) GameObject.Destroy(texture_inner);
            GameObject.Destroy(texture_outlet);

            return tex;
        }

        /***********************
        * パスリスト作成
        ***********************/
        private void Store(PathList pathList, int nCount, Segment[] pSegments, Dictionary<int, CurveData> curveData)
        {
            // Builds paths end to end, each starting where the previous one ended. Curves with
            // data become two arcs. Curves missing from curveData are skipped, and the next
            // straight bridges the gap. Curves marked isStraight are drawn as a straight to
            // endPos.
            Point currentPos = new Point(0, 0);

            for (int i = 0; i < nCount; i++) {
                if (pSegments[i].IsCurve) {
                    // A null dictionary makes every curve segment get skipped.
                    if (curveData == null) continue;
                    if (!curveData.ContainsKey(pSegments[i].id)) continue;
                    // Curves flagged isStraight are not skipped; they fall through to the straight
                    // handling below.
                    if (!curveData[pSegments[i].id].isStraight) {
                        StoreArc(pathList, ref currentPos, curveData[pSegments[i].id].m_arc_1st);
                        StoreArc(pathList, ref currentPos, curveData[pSegments[i].id].m_arc_2nd);
                        continue;
                    }
                }

                // Only segment 0 sets the start point and seeds the box. If segment 0 is drawn as
                // arcs, the continue above bypasses this block and the first arc starts from
                // (0,0).
                if (i == 0) {
                    currentPos.x = (pSegments[i].beginPos.x);
                    currentPos.y = (pSegments[i].beginPos.y);

                    pathList.Max.x = currentPos.x;
                    pathList.Max.y = currentPos.y;
                    pathList.Min.x = currentPos.x;
                    pathList.Min.y = currentPos.y;
                }
                // A straight runs from wherever the previous path ended, so it also spans any gap
                // left by skipped curves.
                StoreStraight(pathList, ref currentPos, pSegments[i].endPos);
            }
            // Padding by m_PathWidth adds twice that amount to each extent, which keeps Scale's
            // divisors above zero.
            pathList.Max.x += m_PathWidth;
            pathList.Max.y += m_PathWidth;
            pathList.Min.x -= m_PathWidth;
            pathList.Min.y -= m_PathWidth;
        }

        ///<summary>パスリスト作成 - 直線部分</summary>
        private void StoreStraight(PathList pathList, ref Point currentPos, Point endPos)
        {

            // パス作成
            Path path = new Path();
            path.IsArc = false;
            path.BeginPos = currentPos;
            path.EndPos = endPos;
            // Vector from the current point to the end. Its angle is the heading of the straight.
            Point d = endPos.subtract(currentPos);
            // BeginAngle is the heading minus π/2; a heading of 0 (toward +x) gives -π/2. EndAngle
            // lies a further π/2 back.
            path.BeginAngle = d.angle() - (Math.PI / 2);
            path.EndAngle = path.BeginAngle - (Math.PI / 2);
            pathList.Add(path);

            // 最大最小値
            pathList.Max.x = Math.Max(path.BeginPos.x, pathList.Max.x);
            pathList.Max.x = Math.Max(path.EndPos.x, pathList.Max.x);
            pathList.Max.y = Math.Max(path.BeginPos.y, pathList.Max.y);
            pathList.Max.y = Math.Max(path.EndPos.y, pathList.Max.y);
            pathList.Min.x = Math.Min(path.BeginPos.x, pathList.Min.x);
            pathList.Min.x = Math.Min(path.EndPos.x, pathList.Min.x);
            pathList.Min.y = Math.Min(path.BeginPos.y, pathList.Min.y);
            pathList.Min.y = Math.Min(path.EndPos.y, pathList.Min.y);

            // The next path starts here, which keeps the chain continuous.
            currentPos = path.EndPos;
        }

        ///<summary>パスリスト作成 - 曲線部分</summary>
        private void StoreArc(PathList pathList, ref Point currentPos, ArcPath arcInfo)
        {
            // パス作成
            Path path = new Path();
            path.IsArc = true;
            // BeginPos comes from currentPos rather than from the arc itself. Drawing uses the
            // center, radius and angles, while BeginPos only places caps and the marker.
            path.Radius = arcInfo.GetRadius();
            path.BeginPos = currentPos;
            path.EndPos = arcInfo.GetEndPos();
            path.CenterPos = arcInfo.GetCenterPos();
            path.BeginAngle = arcInfo.GetBeginAngle();
            // EndAngle is BeginAngle plus the arc's diffAngle, so its sign decides which way
            // DrawArc walks.
            path.EndAngle = path.BeginAngle + (double)arcInfo.diffAngle();
            path.IsClockwise = arcInfo.IsClockwise();
            pathList.Add(path);

            // 方向ごとの値入れ替え
            double angle_begin = path.BeginAngle;
            double angle_end = path.EndAngle;
            // DrawArc increases the angle for clockwise arcs. Swapping for the other direction
            // makes angle_begin to angle_end an increasing sweep, which CheckAngleIncluded
            // expects.
            if (!path.IsClockwise) Swap(ref angle_begin, ref angle_end);    // 反時計回りの場合は入れ替え

            // 最大最小値
            if (CheckAngleIncluded(angle_begin, angle_end, -Math.PI) || CheckAngleIncluded(angle_begin, angle_end, Math.PI))
                pathList.Min.x = Math.Min(path.CenterPos.x - path.Radius, pathList.Min.x);
            else {
                // When the sweep does not pass ±π, the leftmost point is one of the endpoints. A
                // sweep from 0 to π/2 gives cosines 1 and 0, so the minimum x is center.x.
                var min = Math.Min(Math.Cos(angle_begin), Math.Cos(angle_end));
                pathList.Min.x = Math.Min(path.CenterPos.x + path.Radius * min, pathList.Min.x);
            }
            // Passing -π/2 reaches the lowest point, center.y minus the radius. Otherwise an
            // endpoint's sine decides.
            if (CheckAngleIncluded(angle_begin, angle_end, -Math.PI / 2))
                pathList.Min.y = Math.Min(path.CenterPos.y - path.Radius, pathList.Min.y);
            else {
                var min = Math.Min(Math.Sin(angle_begin), Math.Sin(angle_end));
                pathList.Min.y = Math.Min(path.CenterPos.y + path.Radius * min, pathList.Min.y);
            }
            // Passing 0 reaches the rightmost point, center.x plus the radius.
            if (CheckAngleIncluded(angle_begin, angle_end, 0))
                pathList.Max.x = Math.Max(path.CenterPos.x + path.Radius, pathList.Max.x);
            else {
                var max = Math.Max(Math.Cos(angle_begin), Math.Cos(angle_end));
                pathList.Max.x = Math.Max(path.CenterPos.x + path.Radius * max, pathList.Max.x);
            }
            // Passing π/2 reaches the highest point, center.y plus the radius.
            if (CheckAngleIncluded(angle_begin, angle_end, Math.PI / 2))
                pathList.Max.y = Math.Max(path.CenterPos.y + path.Radius, pathList.Max.y);
            else {
                var max = Math.Max(Math.Sin(angle_begin), Math.Sin(angle_end));
                pathList.Max.y = Math.Max(path.CenterPos.y + path.Radius * max, pathList.Max.y);
            }
            // The next path starts at the arc's own end position.
            currentPos = path.EndPos;
        }

        ///<summary>角度が含まれるか</summary>
        private bool CheckAngleIncluded(double angle_begin, double angle_end, double angle)
        {
            while (angle_begin > angle_end) angle_end += 2 * Math.PI;
            // angle_end is first lifted in 2π steps until it is at least angle_begin. The angle
            // then counts as inside if it, or its copy 2π higher, lies within the sweep. For begin
            // 3 and end -3, end becomes about 3.283, so π passes the first test and -π passes the
            // second.
            if (angle_begin <= angle && angle_end >= angle) return true;
            else if (angle_begin > angle && angle_end >= angle + 2 * Math.PI) return true;
            else return false;
        }

        ///<summary>パスを実際のスケールに変換して格納</summary>
        private Path Scale(PathList list, Path path)
        {
            // Scale recomputes the fit for every path. In Draw that means once per path, all with
            // the same result.
            double fScaleX = (double)(THUMB_WIDTH - MERGIN * 2) / (list.Max.x - list.Min.x);
            double fScaleY = (double)(THUMB_HEIGHT - MERGIN * 2) / (list.Max.y - list.Min.y);
            double fScale;
            double fPadX, fPadY;
            // The tighter axis fills the usable area and the other is centred. With 448 usable
            // pixels and an extent of 224 by 112, fScaleX is 2 and fScaleY is 4, so fScale = 2,
            // fPadX = 100 and fPadY = (448 - 224)/2 + 100 = 212.
            if (fScaleX > fScaleY) {
                fScale = fScaleY;
                fPadX = (THUMB_WIDTH - MERGIN * 2 - fScale * (list.Max.x - list.Min.x)) / 2 + MERGIN;
                fPadY = MERGIN;
            }
            else {
                fScale = fScaleX;
                fPadX = MERGIN;
                fPadY = (THUMB_HEIGHT - MERGIN * 2 - fScale * (list.Max.y - list.Min.y)) / 2 + MERGIN;
            }

            Path p = new Path();
            p.IsArc = path.IsArc;
            // Positions are mapped here without a y flip. The flip happens when the pixels are
            // written.
            p.BeginPos.x = (path.BeginPos.x - list.Min.x) * fScale + fPadX;
            p.BeginPos.y = (path.BeginPos.y - list.Min.y) * fScale + fPadY;
            p.EndPos.x = (path.EndPos.x - list.Min.x) * fScale + fPadX;
            p.EndPos.y = (path.EndPos.y - list.Min.y) * fScale + fPadY;
            p.CenterPos.x = (path.CenterPos.x - list.Min.x) * fScale + fPadX;
            p.CenterPos.y = (path.CenterPos.y - list.Min.y) * fScale + fPadY;
            // Scaling is uniform, so the radius scales by the same factor and the angles carry
            // over unchanged.
            p.Radius = path.Radius * fScale;
            p.BeginAngle = path.BeginAngle;
            p.EndAngle = path.EndAngle;
            p.IsClockwise = path.IsClockwise;

            return p;
        }

        /**************
        * パス描画
        **************/
        private void Draw(PathList pathList, ref Texture2D texture_frame, ref Texture2D texture_inner, ref Texture2D texture_design)
        {
            for (int i = 0; i < pathList.Count; i++) {
                // 拡大
                Path path = Scale(pathList, pathList[i]);

                // 始点終点の描画
                if (i == 0) {
                    // Start cap: a disc of half the stroke width on each layer, so the open end is
                    // rounded.
                    if (texture_frame != null) DrawCircle(path.BeginPos, ref texture_frame, BACK_COLOR2, m_PathWidth / 2.0, 0);
                    // The inner layer is drawn with s = 1, which shifts it one pixel in +x and one
                    // pixel toward lower texture y.
                    if (texture_inner != null) DrawCircle(path.BeginPos, ref texture_inner, DESIGN_COLOR, m_PathIcnWidth / 2.0, 1);
                    if (texture_design != null) DrawCircle(path.BeginPos, ref texture_design, LINE_COLOR, m_PathDesignWidth / 2.0, 0);
                }
                if (i == pathList.Count - 1) {
                    // The end cap is drawn only when the route is open. The unscaled positions are
                    // compared exactly, so a closed loop must end on exactly the start point.
                    if (pathList[i].EndPos.x != pathList[0].BeginPos.x || pathList[i].EndPos.y != pathList[0].BeginPos.y) {
                        if (texture_frame != null) DrawCircle(path.EndPos, ref texture_frame, BACK_COLOR2, m_PathWidth / 2.0, 0);
                        if (texture_inner != null) DrawCircle(path.EndPos, ref texture_inner, DESIGN_COLOR, m_PathIcnWidth / 2.0, 1);
                        if (texture_design != null) DrawCircle(path.EndPos, ref texture_design, LINE_COLOR, m_PathDesignWidth / 2.0, 0);
                    }
                }

                // 直線・曲線の描画
                if (path.IsArc) {
                    // The same path is drawn onto each layer that exists, each with its own colour
                    // and width.
                    if (texture_frame != null) DrawArc(path, ref texture_frame, BACK_COLOR2, m_PathWidth, 0);
                    if (texture_inner != null) DrawArc(path, ref texture_inner, DESIGN_COLOR, m_PathIcnWidth, 1);
                    if (texture_design != null) DrawArc(path, ref texture_design, LINE_COLOR, m_PathDesignWidth, 0);
                }
                else {
                    if (texture_frame != null) DrawStraight(path, ref texture_frame, BACK_COLOR2, m_PathWidth, 0);
                    if (texture_inner != null) DrawStraight(path, ref texture_inner, DESIGN_COLOR, m_PathIcnWidth, 1);
                    if (texture_design != null) DrawStraight(path, ref texture_design, LINE_COLOR, m_PathDesignWidth, 0);
                }
            }
        }

        ///<summary>直線描画</summary>
        private void DrawStraight(Path path, ref Texture2D texture, Color color, int thinkness, int s) {
            // Walks p from p1 to p2 in half-pixel steps. At each step it fills pixels along both
            // perpendiculars out to half the thickness. It then softens the two outermost pixels
            // with an alpha that drops with their distance.
            UnityEngine.Vector2 p1 = new UnityEngine.Vector2((float)path.BeginPos.x, (float)path.BeginPos.y);
            UnityEngine.Vector2 p2 = new UnityEngine.Vector2((float)path.EndPos.x, (float)path.EndPos.y);
            UnityEngine.Vector2 p = p1;
            UnityEngine.Vector2 v = (p2 - p1).normalized;
            float line_height = (float)thinkness / 2;
            float dist_original = (float)(p2 - p).magnitude;

            // vv and vv2 are the two unit normals to the direction v, one on each side of the
            // line.
            UnityEngine.Vector2 vv = new UnityEngine.Vector2(v.y, -v.x);
            UnityEngine.Vector2 vv2 = new UnityEngine.Vector2(-v.y, v.x);

            while (true) {
                for (float j = 0; j <= line_height; j += 0.5f) {
                    UnityEngine.Vector2 wp = p + vv * j;
                    UnityEngine.Vector2 wp2 = p + vv2 * j;

                    int tx = (int)wp.x + s;
                    // Texture rows count up from the bottom, so y is flipped. With THUMB_HEIGHT
                    // 648, y 100 and s 0, the row is 548.
                    int ty = THUMB_HEIGHT - (int)wp.y - s;
                    Color dst = texture.GetPixel(tx, ty);
                    BlendPixel(ref color, ref dst);
                    texture.SetPixel(tx, ty, dst);
                    tx = (int)wp2.x + s;
                    ty = THUMB_HEIGHT - (int)wp2.y - s;
                    dst = texture.GetPixel(tx, ty);
                    BlendPixel(ref color, ref dst);
                    texture.SetPixel(tx, ty, dst);
                }

                UnityEngine.Vector2 wp3 = p + vv * line_height;
                // d1 is the distance from p to the centre of the edge pixel. Alpha is scaled by
                // 0.5 - (d1 - line_height), so d1 = line_height gives half alpha and d1 =
                // line_height + 0.25 gives a quarter.
                float d1 = (new UnityEngine.Vector2((int)wp3.x + 0.5f, (int)wp3.y + 0.5f) - p).magnitude;
                Color col1 = color;
                col1.a = col1.a * (0.5f - (d1 - line_height));
                int tx2 = (int)wp3.x + s;
                int ty2 = THUMB_HEIGHT - (int)wp3.y - s;
                Color dst2 = texture.GetPixel(tx2, ty2);
                BlendPixel(ref col1, ref dst2);
                texture.SetPixel(tx2, ty2, dst2);

                UnityEngine.Vector2 wp4 = p + vv2 * line_height;
                float d2 = (new UnityEngine.Vector2((int)wp4.x + 0.5f, (int)wp4.y + 0.5f) - p).magnitude;
                Color col2 = color;
                col2.a = col2.a * (0.5f - (d2 - line_height));
                tx2 = (int)wp4.x + s;
                ty2 = THUMB_HEIGHT - (int)wp4.y - s;
                dst2 = texture.GetPixel(tx2, ty2);
                BlendPixel(ref col2, ref dst2);
                texture.SetPixel(tx2, ty2, dst2);

                // The loop stops on reaching p2 exactly, or when the distance starts growing after
                // an overshoot. For a length of 1.2 the steps draw at 1.2, 0.7, 0.2 and then 0.3
                // past the end before breaking. A zero-length line draws once and stops.
                if ((p2 - p).magnitude == 0) break;
                if ((p2 - p).magnitude > dist_original) break;
                dist_original = (float)(p2 - p).magnitude;
                p += v * 0.5f;
            }
        }

        ///<summary>円弧描画</summary>
        private void DrawArc(Path arcPath, ref Texture2D texture, Color color, int thinkness, int s)
        {
            Point center = arcPath.CenterPos;
            // The stroke is the band between radius_min and radius_max. The step
            // asin(0.5/radius_max) moves the outer edge about half a pixel per step; a radius_max
            // of 50 gives about 0.01 rad.
            double radius_min = arcPath.Radius - (thinkness / 2.0);
            double radius_max = arcPath.Radius + (thinkness / 2.0);
            double step = Math.Asin(0.5 / radius_max);
            double angle = arcPath.BeginAngle;
            while (true) {
                // Fills radially across the band in half-pixel steps at the current angle.
                for (double j = radius_min + 0.5; j < radius_max; j += 0.5) {
                    int tx = (int)(center.x + j * Math.Cos(angle)) + s;
                    int ty = THUMB_HEIGHT - (int)(center.y + j * Math.Sin(angle)) - s;
                    Color dst = texture.GetPixel(tx, ty);
                    BlendPixel(ref color, ref dst);
                    texture.SetPixel(tx, ty, dst);
                }
                double tmp_x = Math.Truncate(center.x + radius_min * Math.Cos(angle));
                double tmp_y = Math.Truncate(center.y + radius_min * Math.Sin(angle));
                // line measures how far the inner edge pixel's centre lies inside radius_min, and
                // the alpha is scaled by 0.5 - line.
                double line = radius_min - center.distance(new Point(tmp_x + 0.5, tmp_y + 0.5));
                Color color_tmp1 = color;
                color_tmp1.a *= (float)(0.5 - line);
                int tx2 = (int)tmp_x + s;
                int ty2 = THUMB_HEIGHT - (int)tmp_y - s;
                Color dst2 = texture.GetPixel(tx2, ty2);
                BlendPixel(ref color_tmp1, ref dst2);
                texture.SetPixel(tx2, ty2, dst2);

                tmp_x = Math.Truncate(center.x + radius_max * Math.Cos(angle));
                tmp_y = Math.Truncate(center.y + radius_max * Math.Sin(angle));
                line = center.distance(new Point(tmp_x + 0.5, tmp_y + 0.5)) - radius_max;
                Color color_tmp2 = color;
                color_tmp2.a *= (float)(0.5 - line);
                tx2 = (int)tmp_x + s;
                ty2 = THUMB_HEIGHT - (int)tmp_y - s;
                dst2 = texture.GetPixel(tx2, ty2);
                BlendPixel(ref color_tmp2, ref dst2);
                texture.SetPixel(tx2, ty2, dst2);

                // The end test runs after drawing, so the last drawn angle can pass EndAngle by up
                // to one step.
                if (arcPath.IsClockwise) {
                    if (angle >= arcPath.EndAngle) break;
                    angle += step;
                }
                else {
                    if (angle <= arcPath.EndAngle) break;
                    angle -= step;
                }
            }
        }

        ///<summary>円描画</summary>
        private void DrawCircle(Point center, ref Texture2D texture, Color color, double radius, int s)
        {
            // Fills the disc radially at each angle, then blends an anti-aliased rim. The loop
            // runs from 0 until the angle reaches 2π.
            double step = Math.Asin(0.5 / radius);
            double angle = 0;
            while (true) {
                for (double j = 0; j < radius; j += 0.5) {
                    // The interior uses SetPixel without blending, so it replaces whatever the
                    // layer held there.
                    texture.SetPixel((int)(center.x + j * Math.Cos(angle)) + s, THUMB_HEIGHT - (int)(center.y + j * Math.Sin(angle)) - s, color);
                }
                double tmp_x = Math.Truncate(center.x + radius * Math.Cos(angle));
                double tmp_y = Math.Truncate(center.y + radius * Math.Sin(angle));
                double line = center.distance(new Point(tmp_x + 0.5, tmp_y + 0.5)) - radius;
                Color color_tmp = color;
                color_tmp.a *= (float)(0.5 - line);
                int tx = (int)tmp_x + s;
                int ty = THUMB_HEIGHT - (int)tmp_y - s;
                Color dst = texture.GetPixel(tx, ty);
                BlendPixel(ref color_tmp, ref dst);
                texture.SetPixel(tx, ty, dst);

                if (angle >= 2 * Math.PI) break;
                angle += step;
            }
        }

        /*******************
         * 開始位置描画
         *******************/
        private void PutMarker(Point pos, double angle, ref Texture2D texture)
        {
            // Draws the marker on a transparent layer of the full size and then blends that layer
            // onto the target texture.
            Texture2D tex = new Texture2D(THUMB_WIDTH, THUMB_HEIGHT, TextureFormat.RGBA32, false);
            // If the resource is missing or is not a Texture2D, the as-cast yields null and the
            // first GetPixelBilinear call throws.
            Texture2D marker = Resources.Load("Textures/Marker") as Texture2D;
            Color c = new UnityEngine.Color(0, 0, 0, 0);
            Clear(ref tex, c);
            double cosA = Math.Cos(-angle);
            double sinA = Math.Sin(-angle);
            for (double j = 0; j < MARKER_SCALE; j++) {
                for (double i = 0; i < MARKER_SCALE; i++) {
                    // With MARKER_SCALE 80, the offsets x and y run from -40 to 39 around pos.
                    double x = j - (MARKER_SCALE / 2);
                    double y = i - (MARKER_SCALE / 2);
                    Point p = new Point(0, 0);
                    // Rotates each offset by -angle about the marker's centre. Dividing by
                    // MARKER_SCALE then turns the result into a 0 to 1 texture coordinate.
                    p.x = MARKER_SCALE / 2 + x * cosA - y * sinA;
                    p.y = MARKER_SCALE / 2 + x * sinA + y * cosA;
                    c = marker.GetPixelBilinear((float)(p.x / MARKER_SCALE), (float)(p.y / MARKER_SCALE));
                    // Only the target row is flipped; the marker is sampled in its own
                    // orientation.
                    tex.SetPixel((int)(pos.x + x), THUMB_HEIGHT - (int)(pos.y + y), c);
                }
            }
            Blend(ref tex, ref texture);
            GameObject.Destroy(tex);
        }

        ///<summary>背景をクリア</summary>
        private void Clear(ref Texture2D texture, Color backColor)
        {
            for (int x = 0; x < texture.width; x++) {
                for (int y = 0; y < texture.height; y++) {
                    texture.SetPixel(x, y, backColor);
                }
            }
        }

        ///<summary>色合成 - Texture2Dレベル</summary>
        private void Blend(ref Texture2D tex_src, ref Texture2D tex_dst)
        {
            // "Over" compositing in which the colours stay multiplied by alpha. Red at alpha 0.5
            // over opaque blue gives (0.5, 0, 0.5, 1). White at 0.5 over a transparent pixel gives
            // (0.5, 0.5, 0.5, 0.5). The loop covers the size of tex_dst, which matches tex_src in
            // every call here.
            for (int x = 0; x < tex_dst.width; x++) {
                for (int y = 0; y < tex_dst.height; y++) {
                    Color src = tex_src.GetPixel(x, y);
                    Color dst = tex_dst.GetPixel(x, y);
                    Color col;
                    col = new Color();
                    col.r = src.r * src.a + dst.r * dst.a * (1.0f - src.a);
                    col.g = src.g * src.a + dst.g * dst.a * (1.0f - src.a);
                    col.b = src.b * src.a + dst.b * dst.a * (1.0f - src.a);
                    col.a = src.a + dst.a * (1.0f - src.a);
                    tex_dst.SetPixel(x, y, col);
                }
            }
        }

        ///<summary>色合成</summary>
        private void BlendPixel(ref Color src, ref Color dst)
        {
            // Same formula as Blend, applied to one pixel in place. src is read but not changed.
            dst.r = src.r * src.a + dst.r * dst.a * (1.0f - src.a);
            dst.g = src.g * src.a + dst.g * dst.a * (1.0f - src.a);
            dst.b = src.b * src.a + dst.b * dst.a * (1.0f - src.a);
            dst.a = src.a + dst.a * (1.0f - src.a);
        }

        ///<summary>Double値を入れ替え</summary>
        private void Swap(ref double a, ref double b)
        {
            // Exchanges the two values through a temporary.
            double swap;
            swap = b;
            b = a;
            a = swap;
        }

    } // class ImageGenerator

} // namespace Lorvaren
