/*
 * Keeps a list of up to 30 saved courses found in Application.persistentDataPath, each a set of
 * meta, raw and thumbnail files sharing one unique ID, plus the index of the selected course.
 * Refresh rebuilds the list from the meta files on disk, and Delete and a successful Duplicate
 * finish by calling it. Find maps an ID to its slot for Select, Rename, Duplicate and Delete.
 * Rename rewrites only the meta file, Duplicate copies all three files under a new suffixed ID,
 * and the last uploaded ID is kept in PlayerPrefs.
 */
using System;
using UnityEngine;
using System.IO;
using System.Text;
using Lorvaren;

// セーブデータを扱うマネージャ

public class SaveDataManager
{
    /// <summary>
    /// Builds the three file paths of one course from its unique ID and the editor's extensions.
    /// </summary>
    public class SaveData
    {
        public SaveData(string uid) { uniqueID = uid; }

        public string uniqueID = string.Empty;

        public string metaPath
        {
            get { return Application.persistentDataPath+"/"+uniqueID + EditMain.EXTENSION_META; }
        }
        
        public string rawPath
        {
            get { return Application.persistentDataPath+"/"+uniqueID + EditMain.EXTENSION_RAW; }
        }

        public string imagePath
        {
            get { return Application.persistentDataPath+"/"+uniqueID + EditMain.EXTENSION_THUMB; }
        }
    }

    private SaveData[] saveDatas;
    /// <summary>
    /// Index into saveDatas, or -1 when nothing is selected or the selected course is no longer
    /// listed.
    /// </summary>
    private int saveDataSelected = -1;
    private bool isClosed;

    private const int saveDataListMax = 30;

    // Set when a saved course is opened for editing; EditMain reads it when it starts.
    public bool m_modePublish = false;
    // Cleared once a saved course has been loaded into the editor.
    public bool m_isNew = true;

	public SaveDataManager()
	{
		Refresh();
	}

    // リストが閉じているか
    public bool closedListView
    {
        get { return isClosed; }
        set { isClosed = value; }
    }

    // リストを再更新する
    public void Refresh()
    {
        // The selection is kept by its unique ID, so it follows its course to its new slot.
        string selectedID = GetCurrentUniqueID();
        saveDatas = null;
        GC.Collect();
        // Slots past the number of meta files found stay null, so readers of GetList must skip
        // nulls.
        saveDatas = new SaveData[saveDataListMax];

        string savePath = Application.persistentDataPath;
        string[] files = Directory.GetFiles(savePath, "*" + EditMain.EXTENSION_META, SearchOption.TopDirectoryOnly);
        for (int i=0; i<files.Length; ++i) {
            // Files beyond the 30th, in the order Directory.GetFiles returns them, are not listed.
            if (i >= saveDataListMax) {
                break;
            }

            string filename = Path.GetFileNameWithoutExtension(files[i]);
            string uniqueID = filename.Replace(EditMain.EXTENSION_META, string.Empty);
            saveDatas[i] = new SaveData(uniqueID);
        }
        saveDataSelected = Find(selectedID);
    }

    // 空き領域が存在するかチェック
    public bool IsFull()
    {
        string savePath = Application.persistentDataPath;
        string[] files = Directory.GetFiles(savePath, "*" + EditMain.EXTENSION_META, SearchOption.TopDirectoryOnly);
    	// Counts the meta files on disk rather than the list, so it also sees files that Refresh
    	// has not picked up yet.
    	return (files.Length >= saveDataListMax);
    }
    
    // コースリストを返す
    public SaveData[] GetList()
    {
        return saveDatas;
    }

    // ユニークIDを検索して、インデックスを返す
    // 見つからなかった場合は-1を返す
    public int Find(string uniqueID)
    {
        // An empty ID always means no match, so a cleared selection never finds a slot; null slots
        // are skipped in the loop.
        if (uniqueID == string.Empty) {
			return -1;
		}
		
		for (int i=0; i<saveDatas.Length; ++i) {
			if (saveDatas[i] != null && saveDatas[i].uniqueID == uniqueID) {
				return i;
			}
		}
		return -1;
	}
	
	// 選択中のコースを検索して、インデックスを記録する
	public void Select(string uniqueID)
	{
		saveDataSelected = Find(uniqueID);
		// A new selection is not opened for editing until the caller asks for it again.
		m_modePublish = false;
		return;
	}
	
	// MetaDataのみの解析と改名で実現
	public bool Rename(string uniqueID, string newName)
	{
		if (newName.Length == 0)
			return false;
		
		int index = Find(uniqueID);
		if (index == -1) {
			return false;
		}

		string currentID = saveDatas[index].uniqueID;
		string metaPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, currentID, EditMain.EXTENSION_META);
		
		bool isSuceed = true;
		FileStream metaStream = null;
		try {
			metaStream = new FileStream(metaPath, FileMode.Open, FileAccess.ReadWrite);
			MetaData meta = new MetaData(string.Empty, -1);
			
			// フォーマットが合わなければ、ここでExceptionが発生
			meta.Load(ref metaStream);
			// The unique ID and the file names stay the same; only the course name stored in the
			// meta file changes.
			meta.m_courseName = newName;
			meta.Save(ref metaStream, false);
		} catch (IOException ioe) {
			NGUIDebug.Log(ioe.Message);
			isSuceed = false;
		} finally {
			if (metaStream != null) {
				metaStream.Close();
			}
		}
		
		return isSuceed;
	}
	
	// 値を複製して別のエントリにする
	public bool Duplicate(string uniqueID)
	{
		int index = Find(uniqueID);
		if (-1 == index)
			return false;
		
		if (IsFull())
			return false;
		
		string currentID = saveDatas[index].uniqueID;
		string metaPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, currentID, EditMain.EXTENSION_META);
		string rawPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, currentID, EditMain.EXTENSION_RAW);
		string imagePath = string.Format("{0}/{1}{2}", Application.persistentDataPath, currentID, EditMain.EXTENSION_THUMB);
		
		// 空いているエントリと枝番を調べて、新しくセーブするデータのユニークIDを作る
		string add = string.Empty;
		string newUniqueID = string.Empty;
		string destMetaPath = string.Empty;
		string destRawPath = string.Empty;
		string destImagePath = string.Empty;
		// Tries suffixes _1 to _254 and takes the first whose meta file is absent, so with
		// course_1 already present, course_2 is chosen.
		for (int i=1; i<255; ++i)
		{
			add = string.Format("_{0}", i);
			newUniqueID = saveDatas[index].uniqueID + add;
			destMetaPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, newUniqueID, EditMain.EXTENSION_META);
			
			// 存在しない場合は、ループを抜ける
			if (!File.Exists(destMetaPath)) {
				destRawPath = string.Format("{0}/{1}{2}", Application.persistentDataPath, newUniqueID, EditMain.EXTENSION_RAW);
				destImagePath = string.Format("{0}/{1}{2}", Application.persistentDataPath, newUniqueID, EditMain.EXTENSION_THUMB);
				break;
			}
		}
		
		// ファイルリソースの解放が遅すぎたので、一つづつに大きくブロックを区切って対応してみる
		FileStream metaStream = null;
		FileStream destMetaStream = null;
		try {
			metaStream = new FileStream(metaPath, FileMode.Open, FileAccess.Read);
			MetaData meta = new MetaData(string.Empty, -1);
			meta.Load(ref metaStream);
			
			destMetaStream = new FileStream(destMetaPath, FileMode.Create, FileAccess.Write);		
			meta.UniqueId = newUniqueID;
			// The course name gets the same suffix as the ID and is then cut to saveDataListMax,
			// 30, characters: a 29-character name given _2 is 31 long and keeps only its
			// underscore.
			meta.m_courseName = meta.m_courseName + add;
			
			// 文字列が30文字を超えてしまったら、切り捨てて名前を小さく保つ
			if (meta.m_courseName.Length > saveDataListMax)
				meta.m_courseName = meta.m_courseName.Substring(0, saveDataListMax);
			
			meta.Save(ref destMetaStream);
		} catch (IOException ioeMeta) {
			NGUIDebug.Log(ioeMeta.Message);
			// Without its meta file the copy is not a course, so the raw and image are not copied.
			return false;
		} finally {
			if (metaStream != null) {
				metaStream.Close();
				metaStream = null;
			}
			
			if (destMetaStream != null) {
				destMetaStream.Close();
				destMetaStream = null;
			}
		}

		GC.Collect();

		FileStream rawStream = null;
		FileStream destRawStream = null;
		try {
			rawStream = new FileStream(rawPath, FileMode.Open, FileAccess.Read);
			RawData raw = new RawData(string.Empty);
			// Loading only the unique ID also loads the photo info, which SaveWithData writes into
			// the copy, while the other blocks are copied as bytes from rawStream.
			raw.Load(ref rawStream, true);

			destRawStream = new FileStream(destRawPath, FileMode.Create, FileAccess.Write);
			// SaveWithData closes rawStream itself, and the finally block below closes it again.
			raw.uniqueID = newUniqueID;
			raw.SaveWithData(ref destRawStream, ref rawStream);
		} catch (IOException ioeRaw) {
			NGUIDebug.Log(ioeRaw.Message);
		} finally {
			if (rawStream != null) {
				rawStream.Close();
				rawStream = null;
			}
			if (destRawStream != null) {
				destRawStream.Close();
				destRawStream = null;
			}
		}

		GC.Collect();

		// バイナリコピーでの複製
		File.Copy(imagePath, destImagePath);
		
		// ユニークIDのリストから作り直し
		Refresh();
		return true;
	}
	
	// 選択したセーブデータを削除する
	public bool Delete(string uniqueID)
	{
		int index = Find(uniqueID);
		if (-1 == index)
			return false;
		
		// The first failing delete skips the remaining ones, and the method then returns false.
		bool isSuceed = true;
		try {
			File.Delete(saveDatas[index].metaPath);
			File.Delete(saveDatas[index].rawPath);
			File.Delete(saveDatas[index].imagePath);
		} catch (IOException ioe) {
			NGUIDebug.Log("Error: " + ioe.Message);
			isSuceed = false;
		}
		
		// ファイルリストの作り直し
		Refresh();
		return isSuceed;
	}
	
	// 現在ロード・ダウンロードしているコースのユニークIDを取り出す
	public string GetCurrentUniqueID()
	{
		if (saveDataSelected == -1) {
			return string.Empty;
		}
		// The index is from the last Select; Refresh moves it with its course, or to -1 once the
		// course is gone.
		return saveDatas[saveDataSelected].uniqueID;
	}

    // 現在ロード・ダウンロードしているコースのメタ情報を取り出す
    public MetaData GetCurrentMetaData()
    {
        string uniqueID = GetCurrentUniqueID();
        if (uniqueID == string.Empty)
        {
            return null;
        }

        // Builds a SaveData only to get the meta path for the selected ID.
        SaveData save = new SaveData(uniqueID);

        MetaData meta = null;
        FileStream metaStream = null;
        try
        {
            metaStream = new FileStream(save.metaPath, FileMode.Open, FileAccess.Read);
            meta = new MetaData(string.Empty, -1);
            meta.Load(ref metaStream);
            metaStream.Close();
        }
        catch (IOException e)
        {
            NGUIDebug.Log(e.Message);
        }
        finally
        {
            if (metaStream != null)
            {
                metaStream.Close();
            }
        }

        // Null when nothing is selected or the meta file could not be opened.
        return meta;
    }

    // 最後にアップロードしたものを返す
    public string GetUploaded()
    {
        return PlayerPrefs.GetString("Uploaded");
    }

    // 最後にアップロードしたものを記録
    public void SetUploaded()
    {
        // Stores an empty string when no course is selected.
        PlayerPrefs.SetString("Uploaded", GetCurrentUniqueID());
    }
}
