/*
 * Fills an ad panel with the next native ad's title, description and images. It calls
 * nofillCallback when no ad is available.
 */
using System;
using mobad = VELMENEX.SDK.oppo.mobad;
using UnityEngine;
using UnityEngine.UI;

public class nativeTest : MonoBehaviour
{
	public RectTransform closeBtn;
	public Image icon;
	public Image image;
	public Image logo;
	public Text title;
	public Text desc;
	
	public string eventTypeName;
	
	
	public mobad.NativeData data;
	
	public Action nofillCallback;
	
	/// <summary>
	/// Fetches a fresh ad each time the panel is shown.
	/// </summary>
	private void OnEnable ()
	{
		ShowNext ();
	}
	
	private void ShowNext ()
	{
		data = mobad.Manager.GetNative ();
		if (data != null) {
			data.OnShow ();
			title.text = data.title;
			desc.text = data.desc;
			// Each sprite is assigned only when its FileCache callback delivers it.
			FileCache.Get (data.iconUrl, delegate (Sprite sp) {
				icon.sprite = sp;
			});
			FileCache.Get (data.imgUrl, delegate (Sprite sp) {
				image.sprite = sp;
			});
			FileCache.Get (data.logoUrl, delegate (Sprite sp) {
				logo.sprite = sp;
			});
		} else {
			if (nofillCallback != null) {
				nofillCallback ();
			}
		}
	}
	
	/// <summary>
	/// Reports the click on the current ad, loads the next one, then logs an analytics event tagged
	/// with eventTypeName.
	/// </summary>
	public void OnClick ()
	{
		if (data != null) {
			data.OnClick ();
		}
		
		ShowNext ();
		
        MrAdManager.Event("AD_new",eventTypeName, string.Empty);
	}
	
	public void CloseBtnClick ()
	{
		gameObject.SetActive (false);
	}
}
