// Stands in for NGUI 3.x: UITexture, a widget showing a texture, drawn with a material.
using UnityEngine;

public class UITexture : UIWidget
{
	// The material the scene's texture widgets share until one is given their own.
	static Material mSharedMaterial;

	Texture mTexture;
	Material mMat;

	public Texture mainTexture
	{
		get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
		set { mTexture = value; }
	}

	public Material material
	{
		get
		{
			if (mMat != null) return mMat;
			if (mSharedMaterial == null) mSharedMaterial = new Material(Shader.Find("Unlit/Transparent Colored"));
			return mSharedMaterial;
		}
		set { mMat = value; }
	}
}
