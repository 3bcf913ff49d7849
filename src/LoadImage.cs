/*
 * A UI Image that downloads a picture from a URL and shows it as its sprite.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadImage : Image
{
	public LoadImage()
	{
	}

	public void load(string url)
	{
		WWWClient request = new WWWClient (this, url); 
		request.OnDone = onLoadComplete; 
		request.Request();
		request.Timeout = 8f;
	}

	private void onLoadComplete (WWW www){
		// The sprite covers the whole texture and has its pivot at the centre.
		this.sprite = Sprite.Create (www.texture, new Rect (0f, 0f, www.texture.width, www.texture.height), new Vector2 (0.5f, 0.5f));
	}
}
