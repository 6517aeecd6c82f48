/*
 * Loops tex1, tex2 and tex3 through two UITextures driven by one tween, with a fixed logo. Each
 * time the tween finishes, one texture, alternating between uiTex1 and uiTex2, takes the next
 * image and the tween plays the other way. OnDeactivate ends the loop after the current run, and
 * OnActivate restarts it.
 */
using UnityEngine;

public class SceneImageFade : MonoBehaviour 
{
	public UITexture uiTex1;
	public UITexture uiTex2;
	public Texture tex1;
	public Texture tex2;
	public Texture tex3;
	public UITexture uiLogo;
	public Texture texLogo;
	public UIPlayTween tween;

	protected Texture[] texs;
	protected int prevIdx;
	protected bool forward; 
	protected bool repeat;

	void Start()
	{
		texs = new Texture[] {
			tex1,
			tex2,
			tex3,
		};
		prevIdx = texs.Length-1;
		forward = true;
		repeat = true;

		uiTex1.mainTexture = GetNextTexture();
		uiTex2.mainTexture = GetNextTexture();
		
		EventDelegate.Add( tween.onFinished, ()=> {
			var ui = forward? uiTex1 : uiTex2;
			ui.mainTexture = GetNextTexture();
			forward = !forward;

			if (repeat) {
				tween.Play(forward);
			}
		});

		uiLogo.mainTexture = texLogo;
	}

	void Update()
	{

	}

	public void OnActivate()
	{
		repeat = true;
		tween.Play(forward);
	}

	public void OnDeactivate()
	{
		repeat = false;
	}

	protected Texture GetNextTexture()
	{
		int idx = 0;
		// prevIdx starts at 2, so successive calls give indices 0, 1, 2, 0, and so on.
		if (prevIdx < (texs.Length-1)) {
			idx = ++prevIdx;
		} else {
			 idx = prevIdx = 0;
		}

		return texs[idx];
	}
}
