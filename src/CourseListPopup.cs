/*
 * Shows one course's details in a popup: name, length as a whole number, the m_courseHeightNum
 * count in the Corners label, the modified date, and a thumbnail read from persistent storage.
 * Only the latest thumbnail texture is held, so each SetData call can destroy the previous one.
 */
using UnityEngine;
using Lorvaren;
using System.IO;

/// <summary>
/// Course list popup.
/// </summary>
public class CourseListPopup : MonoBehaviour {

	int itemCode;
	MetaData fileData;
	/// <summary>
	/// This field is kept so SetData can destroy the texture later. Unlike the list rows, the popup
	/// puts its texture on the UITexture's existing material.
	/// </summary>
	Texture2D thumbTexture;

	/// <summary>
	/// Fills the popup with one course's details; when no thumbnail file exists the thumbnail shows
	/// none. The thumbnail loaded for the previous course is released.
	/// </summary>
	public void SetData(int itemCode, MetaData data) {
		this.itemCode = itemCode;
		fileData = data;
		UILabel courseNameText = transform.FindChild ("CourseName/Value").GetComponent<UILabel> ();
		UILabel courseLengthText = transform.FindChild ("CourseLength/Value").GetComponent<UILabel> ();
		UILabel cornersText = transform.FindChild ("Corners/Value").GetComponent<UILabel> ();
		UILabel dateText = transform.FindChild ("ModifiedAt/Value").GetComponent<UILabel> ();

		courseNameText.text = data.UniqueId;
		// The length is truncated toward zero, so 1234.9 shows as 1234.
		courseLengthText.text = ((int) data.m_courseLength).ToString();
		cornersText.text = data.m_courseHeightNum.ToString();
		dateText.text = data.m_time.ToString ("yyyy/MM/dd HH:mm");

		string thumbPath = Application.persistentDataPath + "/" + data.UniqueId + EditMain.EXTENSION_THUMB;
		Destroy (thumbTexture);
		if (!File.Exists (thumbPath)) {
			// When no file exists, the thumbnail's material is left with no texture.
			transform.FindChild ("Thumbnail").GetComponent<UITexture> ().material.mainTexture = null;
			return;
		}

		UITexture thumb = transform.FindChild ("Thumbnail").GetComponent<UITexture> ();
		FileStream filestream = null;

		try {

            filestream = new FileStream(thumbPath, FileMode.Open, FileAccess.Read);
			byte[] thumbData = new byte[filestream.Length];
			filestream.Read(thumbData, 0, (int) filestream.Length);
			Texture2D texture = new Texture2D (ImageGenerator.THUMB_WIDTH, ImageGenerator.THUMB_HEIGHT, TextureFormat.ARGB32, false);

			texture.LoadImage (thumbData);
			texture.Apply (false, true);

			thumbTexture = texture;
			thumb.material.mainTexture = texture;
		} catch (IOException e) {
			// A read failure is only logged, and no new texture is stored.
			NGUIDebug.Log (e.Message);
		} finally {
			if(filestream != null) filestream.Close();
		}
	}

	public void Send() {
	}
}
