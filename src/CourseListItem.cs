/*
 * One row of the course list. It shows a saved course's name, scenery theme, thumbnail, and either
 * its length or its date, and it passes rename, duplicate, delete and open-in-editor to the shared
 * save-data manager using the course's UniqueId. CourseList creates each row, calls SetData before
 * SetInfo, and drives selection and rename state. selected is the flag CourseList reads when it
 * runs duplicate or delete.
 */
using UnityEngine;
using Lorvaren;
using System.IO;

public class CourseListItem : MonoBehaviour {

	/// <summary>
	/// Rename input accepts only ASCII letters, digits, underscore and hyphen.
	/// </summary>
	private static string inputValidChars = 
		"0123456789abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_-";

	public bool selected;
	private int m_index;
	private MetaData m_data;
	
	// Use this for initialization
	void Start () {
		ExitSelection ();

		UIInput input = transform.FindChild ("Input").GetComponent<UIInput> ();
		input.onValidate = Validate;
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			input.hideInput = true;
		}
	}

	/// <summary>
	/// For any other character a zero char is returned, which the input treats as rejected.
	/// </summary>
	char Validate (string text, int pos, char input) {
		if (inputValidChars.IndexOf(input) >= 0)
			return input;

		return (char)0;
	}

	public int GetIndex() {
		return m_index;
	}

	public MetaData GetData() {
		return m_data;
	}

	public void SetData(int index, MetaData data) {
		m_index = index;
		m_data = data;
		UILabel fileName = transform.Find ("FileName").GetComponent<UILabel> ();
		UILabel theme = transform.Find ("Theme").GetComponent<UILabel> ();

		fileName.text = data.m_courseName;
		
		// Only scenery indexes 1, 2, 3 and 5 set a theme text. Any other index leaves the label as
		// the prefab has it.
		switch (data.SceneryIndex) {
		case 1 :
			theme.text = StaticText.SCENERY_1;
			break;
		case 2 :
			theme.text = StaticText.SCENERY_2;
			break;
		case 5 :
			theme.text = StaticText.SCENERY_5;
			break;
		case 3 :
			theme.text = StaticText.SCENERY_3;
			break;
		default :
			break;
		}

		UITexture thumb = transform.FindChild ("Upper/Thumbnail").GetComponent<UITexture> ();
		string thumbPath = Application.persistentDataPath + "/" + data.UniqueId + EditMain.EXTENSION_THUMB;

		// A missing thumbnail file hides the thumbnail and skips the read.
		if (!File.Exists (thumbPath)) {
			thumb.gameObject.SetActive(false);
			return;
		}

		FileStream filestream = null;
		try {

            filestream = new FileStream(thumbPath, FileMode.Open, FileAccess.Read);
			byte[] fileData = new byte[filestream.Length];
			filestream.Read(fileData, 0, (int) filestream.Length);

			// Each row gets its own material copy, so setting its texture does not change the
			// material other rows share.
			Material material = new Material(thumb.material);
			Texture2D texture = new Texture2D (ImageGenerator.THUMB_WIDTH, ImageGenerator.THUMB_HEIGHT, TextureFormat.ARGB32, false);

			// LoadImage replaces the constructor's size with the image's own size. Apply with true
			// afterwards drops the texture's CPU-side copy.
			texture.LoadImage (fileData);
			texture.Apply (false, true);

			material.mainTexture = texture;
			thumb.material = material;
		} catch (IOException e) {
			thumb.gameObject.SetActive(false);
			NGUIDebug.Log (e.Message);
		} finally {
			if(filestream != null) filestream.Close();
		}
	}

	/// <summary>
	/// Call this after SetData, because it reads m_data.
	/// </summary>
	public void SetInfo(bool isDistance) {
		UILabel info = transform.Find ("Upper/Info").GetComponent<UILabel>();
		if (isDistance) {
			if(UnitManager.isMiles()) {
                info.text = UnitManager.getKMeterMiles(m_data.m_courseLength);
			} else {
                info.text = UnitManager.getMeterIntFt(m_data.m_courseLength);
			}
		} else {
			string dateFormat = Localization.Get("FORMAT_DATE");
			// The localized FORMAT_DATE pattern gets year, month and day tokens in its {0} to {2}
			// slots. For example, "{0}/{1}/{2}" becomes "yyyy/MM/dd HH:mm:ss".
			info.text = m_data.m_time.ToString (string.Format (dateFormat, "yyyy", "MM", "dd") + " HH:mm:ss");
		}
	}

	public void StartSelection() {
		ExitSelection ();
		
		GetComponent<UISprite> ().alpha = 0.4f;
	}

	public void ExitSelection() {
		transform.FindChild ("Upper/Check").gameObject.SetActive (false);
		
		GetComponent<UISprite> ().alpha = 1.0f;
		selected = false;
	}
	
	/// <summary>
	/// A selected row shows the check at full opacity; an unselected row in a selection mode is
	/// dimmed to 0.4.
	/// </summary>
	public void ToggleSelection() {
		if (selected) {
			transform.FindChild ("Upper/Check").gameObject.SetActive (false);
			GetComponent<UISprite> ().alpha = 0.4f;
		} else {
			transform.FindChild ("Upper/Check").gameObject.SetActive (true);
			GetComponent<UISprite> ().alpha = 1.0f;
		}
		selected = !selected;
	}

	public void StartRename() {
		GameObject label = transform.FindChild ("FileName").gameObject;
		GameObject input = transform.FindChild ("Input").gameObject;
		
		label.SetActive (false);
		input.SetActive (true);

		UILabel _label = label.GetComponent<UILabel> ();
		UIInput  _input  = input.GetComponent<UIInput> ();

		_input.value = _label.text;
	}

	public void ExitRename() {
		GameObject label = transform.FindChild ("FileName").gameObject;
		GameObject input = transform.FindChild ("Input").gameObject;
		
		label.SetActive (true);
		input.SetActive (false);

		UIInput _input  = input.GetComponent<UIInput> ();

		// The label shows the new name only if the save manager reports that the rename succeeded;
		// otherwise it keeps the old text.
		if (Rename (_input.value)) {
			UILabel _label = label.GetComponent<UILabel> ();
			_label.text = _input.value;
		}
	}

	public void CancelRename() {
		GameObject label = transform.FindChild ("FileName").gameObject;
		GameObject input = transform.FindChild ("Input").gameObject;

		label.SetActive (true);
		input.SetActive (false);
	}

	public bool Rename (string newName) {
		return StaticObj.m_saveDataManager.Rename (m_data.UniqueId, newName);
	}

	public void Edit() {
		// This uses the same flag as CourseList, so one tap opens only one editor load. The flag
		// is not cleared here.
		if (CourseList.TouchDisabled) {
			return;
		}
		CourseList.TouchDisabled = true;

		StaticObj.m_loadingManager.Open ();

        // The course is selected and publish mode is set before the scenery loads and the scene
        // changes.
        StaticObj.m_saveDataManager.Select(m_data.UniqueId);
        StaticObj.m_saveDataManager.m_modePublish = true;
		LoadScenery loadScenery = new LoadScenery();
		
		bool isPC = Application.platform == RuntimePlatform.OSXEditor
			|| Application.platform == RuntimePlatform.OSXPlayer
			|| Application.platform == RuntimePlatform.WindowsEditor
			|| Application.platform == RuntimePlatform.WindowsPlayer;

		loadScenery.Init (isPC, false);
		loadScenery.Load (m_data.SceneryIndex);
		
		StaticObj.SceneLoadStart(SceneType.TRACK_EDITOR);
	}

	public bool Duplicate() {
        bool result = StaticObj.m_saveDataManager.Duplicate(m_data.UniqueId);
        return result;
	}

	public void Delete() {
        StaticObj.m_saveDataManager.Delete(m_data.UniqueId);
	}

	public void SetUploaded () {
		transform.FindChild ("Uploaded").gameObject.SetActive (true);
	}
}
