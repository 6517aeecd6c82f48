/*
 * Holds a course's descriptive data (unique id, scenery index, length, point count, timestamp and
 * display name) and writes or reads it as a versioned binary block at the start of a file stream.
 * Save writes the header string and version, skips to byte 24 to write the id and data, then seeks
 * back to byte 16 to fill in the two offsets it only knows afterwards. Load checks the header,
 * reads the offsets, and reads later fields only when the stored version is high enough.
 */
using System;
using System.Text;
using System.IO;

namespace Lorvaren
{
    /// <summary>
    /// メタデータクラス
    /// </summary>
    public class MetaData
    {
        /// <summary>
        /// メタデータタイプ
        /// </summary>
        public enum METADATA_TYPE
        {
            METADATA_UNIQUE_ID,             	//! ユニークID
            METADATA_SCENERY_INDEX,         	//! シーナリー番号
            METADATA_COUNT,                 	// メタデータ数
        };


        //境界点情報のシリアライズ
        private readonly string VERSION_HEADER = "GT6TEM";
        /// <summary>
        /// Save always writes this number; Load uses the number it reads to decide which trailing
        /// fields exist.
        /// </summary>
        private readonly uint VERSION_NUMBER = 103;             	// バージョン

        /// <summary>
        /// The offset block starts at byte 16 and holds 8 bytes (name offset, then data offset), so
        /// the unique id always starts at byte 24; TIMESTAMP_SIZE serves only as that block's
        /// length.
        /// </summary>
        private readonly int VERSION_HEADER_SIZE = 16;
        private readonly int TIMESTAMP_SIZE = 8;
        private readonly string ENCODING = "utf-8";						// 文字コード

        /// <summary>
        /// 境界点情報を初期化
        /// </summary>
        /// <param name="path"></param>
        /// <param name="sceneryIndex"></param>
        public MetaData(string path, int sceneryIndex)
        {
            // The unique id and the display name both start as the given path until Load or the
            // m_courseName setter changes them.
            m_uniqueId = path;
            m_sceneryIndex = sceneryIndex;
            m_name = path;
        }


        /// <summary>
        /// 境界点情報のInfoをセット
        /// </summary>
        public void SetInfo(ref PathData path)
        {
            m_length = path.CourseTotalLength;
            m_pointNum = path.CornerNum;
        }


 
 
        private static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// シリアライズ
        /// </summary>
        public bool Save(ref FileStream fs)
        {
            return Save(ref fs, true);
        }
  
        public bool Save(ref FileStream fs, bool isNow)
        {
            // 書込なし
            if (!fs.CanWrite) return false;

            fs.Seek(0, SeekOrigin.Begin);

            EndianBinWriter w = new EndianBinWriter(fs);

            
            // バージョン名の書込
            byte[] header = Encoding.GetEncoding(ENCODING).GetBytes(VERSION_HEADER);
            w.Write(header, 0, header.Length);
            w.Write(VERSION_NUMBER);
            
            // The gap after the version number up to byte 16 is skipped, and bytes 16 to 23 are
            // filled in at the end.
            fs.Seek(VERSION_HEADER_SIZE + TIMESTAMP_SIZE, SeekOrigin.Begin);
            
            uint nameOffset = (uint)fs.Position;
            
            // データ名の書込
            header = Encoding.GetEncoding(ENCODING).GetBytes(m_uniqueId);
            w.Write(header, 0, header.Length);

            // The id has no length prefix, so Load recovers its byte count as dataOffset minus
            // nameOffset; a 10-byte id, for example, gives offsets 24 and 34.
            uint dataOffset = (uint)fs.Position;
            
            w.Write((uint)m_sceneryIndex);
            
            w.Write(m_length);
            w.Write((uint)m_pointNum);
            
            if (isNow)
            {
                // This is whole seconds since the Unix epoch in UTC, truncated by the cast, so
                // 1234.9 s is stored as 1234.
                DateTime time = DateTime.Now.ToUniversalTime();
                double elapsed = (time - epoch).TotalSeconds;
                w.Write((ulong)elapsed);
            } else {
                // With isNow false, the timestamp read by Load is written back unchanged.
                w.Write((ulong)m_timestamp);
            }

            header = Encoding.GetEncoding(ENCODING).GetBytes(m_name);
            // The display name carries a 16-bit byte-count prefix, unlike the unique id.
            w.Write((ushort)header.Length);
            w.Write(header, 0, header.Length);

            
            // Seeks back to fill the offset block once both positions are known, which leaves the
            // stream just after byte 24 rather than at the end.
            fs.Seek(VERSION_HEADER_SIZE, SeekOrigin.Begin);
            
            // オフセット位置の書込
            w.Write(nameOffset);
            w.Write(dataOffset);

            return true;
        }


        /// <summary>
        /// デシリアライズ
        /// </summary>
        public void Load(ref FileStream fs)
        {
            EndianBinReader r = new EndianBinReader(fs);
            
            fs.Seek(0, SeekOrigin.Begin);
            
            byte[] headerData = r.ReadBytes(VERSION_HEADER.Length);
            string header = Encoding.GetEncoding(ENCODING).GetString(headerData);
            
            // A stream that does not start with the header leaves every field as it was.
            if (header != VERSION_HEADER) { return; }
            
            fs.Seek(VERSION_HEADER.Length, SeekOrigin.Begin);
           	uint version = r.ReadUInt32();
            
            fs.Seek(VERSION_HEADER_SIZE, SeekOrigin.Begin);
            
            uint nameOffset = r.ReadUInt32();
            uint dataOffset = r.ReadUInt32();
           
			fs.Seek(VERSION_HEADER_SIZE + TIMESTAMP_SIZE, SeekOrigin.Begin);

           	byte[] nameData = r.ReadBytes((int)(dataOffset - nameOffset));
            m_uniqueId = Encoding.GetEncoding(ENCODING).GetString(nameData);
            
            m_sceneryIndex = (int)r.ReadUInt32();

			// Version 101 added the length and point count, 102 the timestamp and 103 the separate
			// display name. Absent fields keep their current values, and before 103 the name falls
			// back to the unique id.
			if (version >= 101)
			{
 				m_length = r.ReadDouble();
				m_pointNum = (int)r.ReadUInt32();
			}

            if (version >= 102)
            {
				m_timestamp = (long)r.ReadUInt64();
            }

            if (version >= 103)
            {               
                ushort size = r.ReadUInt16();
                byte[] uniqueIdData = r.ReadBytes(size);
                m_name = Encoding.GetEncoding(ENCODING).GetString(uniqueIdData);
            } else {
                m_name = m_uniqueId;
            }

        }

    
        /// <summary>
        /// プロパティ定義
        /// </summary>
        public string UniqueId
        {
            get { return m_uniqueId; }
            set { m_uniqueId = value; }
        }


        /// <summary>
        /// プロパティ定義
        /// </summary>
        public int SceneryIndex
        {
            get { return m_sceneryIndex; }
        }

        /// <summary>
        /// 境界点数のプロパティ
        /// </summary>
        public double m_courseLength
        {
            get { return m_length; }
        }

        /// <summary>
        /// 境界点数のプロパティ
        /// </summary>
        public int m_courseHeightNum
        {
            get { return m_pointNum; }
        }

        /// <summary>
        /// 時間プロパティ
        /// </summary>
        public long m_stampTime
        {
            get { return m_timestamp; }
        }

        /// <summary>
        /// 時間プロパティ
        /// </summary>
        public System.DateTime m_time
        {
            get { return epoch.AddSeconds(m_timestamp).ToLocalTime(); }
        }


        /// <summary>
        /// 名前プロパティ
        /// </summary>
        public string m_courseName
        {
            get { return m_name; }
            set { m_name = value; }
        }

        
        private string m_name;
        private int m_sceneryIndex;

        private double m_length;
        private int m_pointNum;
        private long m_timestamp;

        private string m_uniqueId;
    }
}
