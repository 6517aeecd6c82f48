/*
 * Reads and writes a binary course file: an ID string and version, a 40-byte table of block
 * addresses starting at offset 16, and blocks from offset 56 holding the unique ID, course info,
 * control points, decoration points and photo information in that order. Save writes the blocks
 * first and then seeks back to fill the table, because addresses are only known after writing.
 * Load reads the table and uses the stored version to decide which entries and fields exist.
 * SaveWithData copies a second file's blocks byte for byte and replaces only the unique ID and the
 * photo block.
 */
using UnityEngine;
using System.IO;
using System.Text;

namespace Lorvaren
{

    class RawData
    {
        public string uniqueID
        {
            get { return m_uniqueID; }
            set { m_uniqueID = value; }
        }

        public int savedSceneryIndex { get { return m_sceneryIndex; } }
        public double savedStageSize { get { return m_stageSize; } }
        public bool savedIsLoop { get { return m_isLoop; } }
        public int savedTimeOfDay { get { return m_timeOfDay; } }
        public int savedBank { get { return m_bank; } }
        public PathData savedPathData { get { return m_pathData; } }

        public string savedPhotoComment
        {
            get { return m_photoComment; }
            set { m_photoComment = value; }
        }
        public Vector3 savedCameraPos
        {
            get { return photoCameraPos; }
            set { photoCameraPos = value; }
        }
        public Vector3 savedCameraLookAt
        {
            get { return photoCameraLookAt; }
            set { photoCameraLookAt = value; }
        }
        public Vector3 savedCameraUp
        {
            get { return photoCameraUp; }
            set { photoCameraUp = value; }
        }

        // ヘッダフォーマットサイズ
        static public string ID = "GT6TER";
        /// <summary>
        /// Each VERSION_* constant is the first file version that holds a feature; Load compares
        /// the stored version with them so older files can still be read.
        /// </summary>
        static public uint VERSION = 105;
        static public uint VERSION_CHANGE_DECO_DATA = 102;
        static public uint VERSION_BANK = 103;
        static public uint VERSION_PHOTO_INFO = 104;
        static public uint VERSION_TIGHT = 105;
        static public int ID_VERSION_SIZE = 16;

        // ブロックリスト
        public enum RAWDATA_TYPE
        {
            RAWDATA_UNIQUE_ID = 0,
            RAWDATA_INFO,
            RAWDATA_CP,
            RAWDATA_DECO_POINT,
            RAWDATA_PHOTO_INFO,
            RAWDATA_COUNT,
        }

        // マジックナンバーの置き換え
        static public string ENCODE_TYPE = "utf-8";
        /// <summary>
        /// Save writes nine 4-byte words, 36 bytes, into this table area, so blocks begin at 16 +
        /// 40 = 56.
        /// </summary>
        private int POINT_COUNT_SIZE = 40;

        private string m_uniqueID;
        private int m_sceneryIndex;
        private double m_stageSize;
        private bool m_isLoop;
        private int m_timeOfDay;
        private int m_bank;
        private PathData m_pathData;
        private string m_photoComment;
        private Vector3 photoCameraPos;
        private Vector3 photoCameraLookAt;
        private Vector3 photoCameraUp;

        public RawData(string id)
        {
            m_uniqueID = id;
            m_photoComment = string.Empty;
            photoCameraPos = new Vector3();
            photoCameraLookAt = new Vector3();
            photoCameraUp = new Vector3();
        }

        /// <summary>
        /// With refBackupDataTrack false the info, control-point and decoration blocks come from
        /// the shared StaticObj fields; with true they come from this object's fields, which needs
        /// a full Load first because m_pathData is only set in LoadCP.
        /// </summary>
        public bool Save(ref FileStream stream, bool refBackupDataTrack = false)
        {
            if (false == stream.CanWrite) {
                return false;
            }

            // ストリームを切り替え
            stream.Seek(0,SeekOrigin.Begin);

            // ストリームラッパー
            EndianBinWriter writer = new EndianBinWriter(stream);
            byte[] buff;

            // ヘッダ出力
            buff = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(ID);
            writer.Write(buff, 0, buff.Length);
            writer.Write(VERSION);

            // ブロック出力（リストの記述順に出力）
            // 付属情報リストは可変長なので、先にユニークIDを出力してブロック情報を確定させる
            stream.Seek(ID_VERSION_SIZE + POINT_COUNT_SIZE, SeekOrigin.Begin);
            uint adr_uniqueid = (uint)stream.Position;
            buff = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(m_uniqueID);
            writer.Write(buff, 0, buff.Length);
            // Each block address is the stream position just before that block is written, and the
            // Save* call that follows returns the word stored next to it in the table.
            uint info_adr = (uint)stream.Position;
            uint adr_info = 0;
            if (refBackupDataTrack)
            {
                adr_info = SaveLocalInfo(ref stream, ref writer);
            }
            else
            {
                adr_info = SaveInfo(ref stream, ref writer);
            }

            uint info_cp = (uint)stream.Position;
            uint adr_cp = 0;
            if (refBackupDataTrack)
            {
                adr_cp = SaveLocalCP(ref stream, ref writer);
            }
            else
            {
                adr_cp = SaveCP(ref stream, ref writer);
            }

            uint cp_deco_point = (uint)stream.Position;
            uint adr_decpp_point = 0;
            if (refBackupDataTrack)
            {
                adr_decpp_point = SaveLocalDecoPoint(ref stream, ref writer);
            }
            else
            {
                adr_decpp_point = SaveDecoPoint(ref stream, ref writer);
            }

            uint deco_point_photo_info = (uint)stream.Position;
            SavePhotoInfo(ref stream, ref writer);

            // ヘッダ出力
            stream.Seek(ID_VERSION_SIZE, SeekOrigin.Begin);
            // The table holds pairs of an address and a second word: 1 for the unique ID, the
            // RAWDATA_INFO code for the info block, and whatever the control-point and decoration
            // writers return, which Load reads back as counts.
            writer.Write(adr_uniqueid);
            writer.Write(1u);
            writer.Write(info_adr);
            writer.Write(adr_info);
            writer.Write(info_cp);
            writer.Write(adr_cp);
            writer.Write(cp_deco_point);
            writer.Write(adr_decpp_point);
            writer.Write(deco_point_photo_info);

            return true;
        }

        public void Load(ref FileStream stream)
        {
            Load(ref stream, false);
        }

        public void Load(ref FileStream stream, bool uniqueIDOnly)
        {
            // バージョンチェック
            byte[] idFormat = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(ID);
            byte[] idStream = new byte[idFormat.Length];
            stream.Seek(0, SeekOrigin.Begin);
            // Only as many bytes as the encoded ID are compared; a mismatch throws a plain
            // Exception whose message shows the bytes that were found.
            stream.Read(idStream, 0, idFormat.Length);
            for (int i = 0; i < idFormat.Length; ++i)
            {
                if (idFormat[i] != idStream[i])
                {
                    string errMsg = "File ID is invalid. \"" + System.Text.Encoding.UTF8.GetString(idStream, 0, idStream.Length) + "\"";
                    throw new System.Exception(errMsg);
                }
            }

            // エンディアン変換しながらストリームから読み込めるようにする
            EndianBinReader reader = new EndianBinReader(stream);

            // バージョン
            uint version = reader.ReadUInt32();

            // ヘッダ情報を取得する
            stream.Seek(ID_VERSION_SIZE, SeekOrigin.Begin);

            // ユニークIDのアドレス
            uint adr_uniqueid = reader.ReadUInt32();
            // Discards the second word of the unique-ID entry; the next discarded read is the info
            // block's type code.
            reader.ReadUInt32();
            // 付属情報のアドレス
            uint adr_info = reader.ReadUInt32();
            reader.ReadUInt32();
            // 制御点のアドレスと数
            uint adr_cp = reader.ReadUInt32();
            int cp_num = (int)reader.ReadUInt32();

            uint adr_deco_point = 0;
            int deco_point_num = 0;
            // Files older than version 102 have no decoration entries and files older than 104
            // have no photo address, so the table read stops earlier for them.
            if (version >= VERSION_CHANGE_DECO_DATA)
            {
                adr_deco_point = reader.ReadUInt32();
                deco_point_num = (int)reader.ReadUInt32();
            }

            uint adr_photo_info = 0;
            if (version >= VERSION_PHOTO_INFO)
            {
                adr_photo_info = reader.ReadUInt32();
            }

            // ユニークIDを取得
            stream.Seek(adr_uniqueid, SeekOrigin.Begin);
            byte[] buff;
            // No length is stored for the unique ID, so it is the gap up to the info block: a
            // 10-byte ID at 56 puts the info block at 66.
            buff = reader.ReadBytes((int)(adr_info - adr_uniqueid));
            uniqueID = Encoding.GetEncoding(ENCODE_TYPE).GetString(buff);

            // フォトモードの情報を読み込み
            if (version >= VERSION_PHOTO_INFO)
            {
                stream.Seek(adr_photo_info, SeekOrigin.Begin);
                LoadPhotoInfo(ref stream, ref reader);
            }

            // ユニークIDだけのロードならば、ここで終了
            if (uniqueIDOnly) {
                return;
            }

            // 付属情報を取得する
            stream.Seek(adr_info, SeekOrigin.Begin);
            // Info must load before the control points because LoadCP sizes its PathData from
            // m_stageSize; files older than version 103 have no bank byte.
            LoadInfo(ref stream, ref reader, (version >= VERSION_BANK));

            // 制御点を読み込む
            stream.Seek(adr_cp, SeekOrigin.Begin);
            LoadCP(ref stream, ref reader, cp_num, version);

            if (version >= VERSION_CHANGE_DECO_DATA)
            {
                stream.Seek(adr_deco_point, SeekOrigin.Begin);
                LoadDecoPoint(ref stream, ref reader, deco_point_num);
            }
		}
        
        // コースデータの保存（Ver1～）
        private uint SaveInfo(ref FileStream stream, ref EndianBinWriter writer)
        {
            // 保存
            writer.Write((uint)StaticObj.m_sceneryIndex);
            // This value fills the slot LoadInfo reads as the 8-byte stage size, and the order of
            // all five fields must match LoadInfo.
            writer.Write(StaticObj.m_mapHeight);
            ((BinaryWriter)writer).Write((byte)(StaticObj.m_isLoop ? 1 : 0));
            writer.Write(StaticObj.m_startTimeOfDay);
            ((BinaryWriter)writer).Write((byte)StaticObj.m_inputPath.m_cornerSpeedLevel);

            return (uint)RAWDATA_TYPE.RAWDATA_INFO;
        }

        // バックアップに保存するコースデータ（Ver1～）
        private uint SaveLocalInfo(ref FileStream stream, ref EndianBinWriter writer)
        {
            // 保存
            writer.Write((uint)m_sceneryIndex);
            // Writes back the values LoadInfo read, in the same order, so a loaded course can be
            // saved again unchanged.
            writer.Write(m_stageSize);
            ((BinaryWriter)writer).Write((byte)(m_isLoop ? 1 : 0));
            writer.Write(m_timeOfDay);
            ((BinaryWriter)writer).Write((byte)m_bank);

            return (uint)RAWDATA_TYPE.RAWDATA_INFO;
        }

        // コースデータの読み込み（Ver1～）
        private void LoadInfo(ref FileStream stream, ref EndianBinReader reader, bool isEnableBank)
        {
            // 読み込み
            m_sceneryIndex = (int)reader.ReadUInt32();
            m_stageSize = reader.ReadDouble();
            m_isLoop = (0 != reader.ReadByte());
            m_timeOfDay = reader.ReadInt32(); // 32bit(int)
            // Older files get a bank of 2 because they store no bank byte.
            m_bank = isEnableBank ? reader.ReadByte() : 2; // 8bit(byte)
        }

        // コースの制御点の保存（Ver1～）
        private uint SaveCP(ref FileStream stream, ref EndianBinWriter writer)
        {
            // ゲーム上の制御点データを書き込む
            return StaticObj.m_inputPath.SaveRawCP(ref stream, ref writer);
        }

        // バックアップに保存するコースの制御点（Ver1～）
        private uint SaveLocalCP(ref FileStream stream, ref EndianBinWriter writer)
        {
            // バックアップした制御点データを書き込む
            return m_pathData.SaveRawCP(ref stream, ref writer);
        }

        // コースの制御点の読み込み（Ver1～）
        private void LoadCP(ref FileStream stream, ref EndianBinReader reader, int num, uint version)
        {
            // 制御点の初期化
            m_pathData = new PathData(16, m_stageSize/2);

            // ゲーム上の制御点データを読み込む
            m_pathData.LoadRawCP(ref stream, ref reader, num, version);
        }

        // コースの装飾点の保存
        private uint SaveDecoPoint(ref FileStream stream, ref EndianBinWriter writer)
        {
            // ゲーム上の装飾点データを書き込む
            return StaticObj.m_inputPath.SaveDecoPoint(ref stream, ref writer);
        }

        // バックアップに保存するコースの装飾点
        private uint SaveLocalDecoPoint(ref FileStream stream, ref EndianBinWriter writer)
        {
            // バックアップした装飾点データを書き込む
            return m_pathData.SaveDecoPoint(ref stream, ref writer);
        }

        // コースの装飾点の読み込み
        private void LoadDecoPoint(ref FileStream stream, ref EndianBinReader reader, int num)
        {
            // 装飾点データを読み込む
            m_pathData.LoadDecoPoint(ref stream, ref reader, num);
        }

        // フォトモードで保存した画像の付属情報を保存する
        void SavePhotoInfo(ref FileStream stream, ref EndianBinWriter writer)
        {
            byte[] buff = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(m_photoComment);
            // The comment is prefixed with its byte length as a 16-bit value, then the three
            // camera vectors follow as nine doubles, 72 bytes, in the order LoadPhotoInfo reads
            // them.
            writer.Write((ushort)buff.Length);
            writer.Write(buff, 0, buff.Length);
            writer.Write((double)photoCameraPos.x);
            writer.Write((double)photoCameraPos.y);
            writer.Write((double)photoCameraPos.z);
            writer.Write((double)photoCameraLookAt.x);
            writer.Write((double)photoCameraLookAt.y);
            writer.Write((double)photoCameraLookAt.z);
            writer.Write((double)photoCameraUp.x);
            writer.Write((double)photoCameraUp.y);
            writer.Write((double)photoCameraUp.z);
        }

        // フォトモードで保存した画像の付属情報を読み込む
        void LoadPhotoInfo(ref FileStream stream, ref EndianBinReader reader)
        {
            ushort length = reader.ReadUInt16();
            byte[] buff = reader.ReadBytes(length);
            m_photoComment = Encoding.GetEncoding(ENCODE_TYPE).GetString(buff);
            // The floats were widened to double when saved, so narrowing back restores them
            // exactly.
            photoCameraPos.x = (float)reader.ReadDouble();
            photoCameraPos.y = (float)reader.ReadDouble();
            photoCameraPos.z = (float)reader.ReadDouble();
            photoCameraLookAt.x = (float)reader.ReadDouble();
            photoCameraLookAt.y = (float)reader.ReadDouble();
            photoCameraLookAt.z = (float)reader.ReadDouble();
            photoCameraUp.x = (float)reader.ReadDouble();
            photoCameraUp.y = (float)reader.ReadDouble();
            photoCameraUp.z = (float)reader.ReadDouble();
        }

        /// <summary>
        /// 別のRAWデータのブロックを複製し、ユニークIDとフォト情報を差し替えて保存する
        /// </summary>
        /// <param name="stream">Stream.</param>
        public bool SaveWithData(ref FileStream stream, ref FileStream imgStream)
        {
            // 出力ストリームに書き込みできなかった
            if (false == stream.CanWrite)
            {
                return false;
            }

            // 複製元のヘッダからブロック情報を取得する
            imgStream.Seek(ID_VERSION_SIZE + sizeof(uint) + sizeof(uint), SeekOrigin.Begin);
            // The source table is read from offset 24, skipping the unique-ID address and its
            // word, because the new ID is written from m_uniqueID instead.
            EndianBinReader reader = new EndianBinReader(imgStream);
            uint adr_info = reader.ReadUInt32();
            uint info_type = reader.ReadUInt32();
            uint adr_cp = reader.ReadUInt32();
            uint cp_num = reader.ReadUInt32();
            uint adr_deco_point = reader.ReadUInt32();
            uint deco_point_num = reader.ReadUInt32();
            uint adr_photo_info = reader.ReadUInt32();

            // ストリームを切り替え
            stream.Seek(0, SeekOrigin.Begin);

            // ストリームラッパー
            EndianBinWriter writer = new EndianBinWriter(stream);
            byte[] buff;

            // ヘッダ出力
            buff = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(ID);
            writer.Write(buff, 0, buff.Length);
            writer.Write(VERSION);

            // ブロック出力（リストの記述順に出力）
            stream.Seek(ID_VERSION_SIZE + POINT_COUNT_SIZE, SeekOrigin.Begin);
            uint adr_nextBlock = (uint)stream.Position;
            buff = Encoding.GetEncoding(ENCODE_TYPE).GetBytes(m_uniqueID);
            writer.Write(buff, 0, buff.Length);

            // Blocks are copied as the byte ranges between consecutive source addresses, which
            // relies on info, control points, decorations and photo info lying in that order as
            // Save writes them; the source photo block itself is not copied.
            uint new_adr_info = (uint)stream.Position;
            imgStream.Seek(adr_info, SeekOrigin.Begin);
            ((BinaryWriter)writer).Write(reader.ReadBytes((int)(adr_cp - adr_info)));

            uint new_adr_cp = (uint)stream.Position;
            imgStream.Seek(adr_cp, SeekOrigin.Begin);
            ((BinaryWriter)writer).Write(reader.ReadBytes((int)(adr_deco_point - adr_cp)));

            uint new_adr_deco_point = (uint)stream.Position;
            imgStream.Seek(adr_deco_point, SeekOrigin.Begin);
            ((BinaryWriter)writer).Write(reader.ReadBytes((int)(adr_photo_info - adr_deco_point)));

            uint new_adr_photo_info = (uint)stream.Position;
            // This object's photo fields replace the source's; Duplicate fills them with the
            // source's own values by loading it with uniqueIDOnly first.
            SavePhotoInfo(ref stream, ref writer);

            // ヘッダ出力
            stream.Seek(ID_VERSION_SIZE, SeekOrigin.Begin);
            writer.Write(adr_nextBlock);
            writer.Write(1u);
            writer.Write(new_adr_info);
            // The type code and counts are carried over unchanged, since the blocks they describe
            // are copied unchanged.
            writer.Write(info_type);
            writer.Write(new_adr_cp);
            writer.Write(cp_num);
            writer.Write(new_adr_deco_point);
            writer.Write(deco_point_num);
            writer.Write(new_adr_photo_info);

            // さっさと開放
            imgStream.Close();

            // The source stream has been closed at this point, so callers cannot read from it
            // afterwards.
            return true;
        }
    }
}
