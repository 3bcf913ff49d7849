/*
 * Drives a promotional dialog that is shown and hidden by toggling its parent object as a whole.
 * onShow fills in the text, button labels and button visibility, stores the URLs and starts an
 * image download, while Start wires the close image, the three buttons and the image tap to their
 * handlers. OK and Cancel open their URL if one is set, close the dialog, and save "hidden" under
 * promoID in PlayerPrefs. That saved value makes later onShow calls for the same ID return at
 * once, whereas Later and the close image only close the dialog.
 */
using System;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Oblalin.Model;


class PromoPanelMono : MonoBehaviour
{
	ModelLocator _model = ModelLocator.getInstance();

	public string promoID = string.Empty;
	public string okURL = string.Empty;
	public string cancelURL = string.Empty;
	public string imgHref = string.Empty;

    void Start()
    {
		Utils.addEventListener(transform.Find ("CloseImage").GetComponent<Image>(), onClose, UnityEngine.EventSystems.EventTriggerType.PointerClick);

		transform.Find ("TitleText").GetComponent<Text> ().text = Texts.inst.get ("PROMO");

		transform.Find ("OkButton").GetComponent<Button> ().onClick.AddListener (delegate() {
			onOK();
		});

		transform.Find ("CancelButton").GetComponent<Button> ().onClick.AddListener (delegate() {
			onCancel();
		});

		transform.Find ("LaterButton").GetComponent<Button> ().onClick.AddListener (delegate() {
			onLater();
		});

		Utils.addEventListener(transform.Find ("Image").GetComponent<Image>(), onImageClick, UnityEngine.EventSystems.EventTriggerType.PointerDown);
    }

	void onOK()
	{
		if (okURL != string.Empty) 
		{
			Application.OpenURL(okURL);
		}
		onClose(null);
		PlayerPrefs.SetString (promoID, "hidden");
	}

	void onCancel()
	{
		if(cancelURL != string.Empty )
		{
			Application.OpenURL(cancelURL);
		}
		onClose(null);
		PlayerPrefs.SetString (promoID, "hidden");
	}

	void onImageClick(Image img)
	{
		if (imgHref != string.Empty) 
		{
			Application.OpenURL(imgHref);
		}
	}

	void onLater()
	{
		onClose(null);
	}

	public void onShow(string promoID, string imageURL, string imageHref, string messageText, string okURL, string cancelURL, string okBtnText, string cancelBtnText, string laterBtnText,  bool cancelVisible, bool laterVisible)
	{
		// GetString returns the empty default when nothing has been saved, so only a promo that OK
		// or Cancel marked as hidden is skipped.
		if(PlayerPrefs.GetString(promoID, string.Empty) == "hidden")
		{
			return;
		}

		transform.parent.gameObject.SetActive (true);

		this.promoID = promoID;
		this.okURL = okURL;
		this.cancelURL = cancelURL;
		this.imgHref = imageHref;

		transform.Find ("MessageText").GetComponent<Text> ().text = messageText.Replace ("<br>", "\n");
		transform.Find ("OkButton").GetComponentInChildren<Text> ().text = Texts.inst.get (okBtnText);
		transform.Find ("CancelButton").GetComponentInChildren<Text> ().text = Texts.inst.get (cancelBtnText);
		transform.Find ("LaterButton").GetComponentInChildren<Text> ().text = Texts.inst.get (laterBtnText);

		transform.Find ("CancelButton").gameObject.SetActive (cancelVisible);
		transform.Find ("LaterButton").gameObject.SetActive (laterVisible);

		if (imageURL != string.Empty) 
		{
			// Any exception thrown while creating or starting the request is swallowed, and the
			// panel stays open with the image it already had.
			try
			{
				WWWClient client = new WWWClient(this, imageURL);
				// The sprite spans the whole downloaded texture with a centered pivot and replaces
				// the Image's sprite once the request completes.
				client.OnDone = (WWW www) =>
				{
					transform.Find("Image").GetComponent<Image>().sprite = Sprite.Create(www.texture, new Rect(0,0,www.texture.width,www.texture.height), new Vector2(0.5f,0.5f));
				};

				client.Request();
				client.Timeout = 8.0f;
			}
			catch (Exception)
			{
			}
		}
	}

	void onClose (Image img = null)
	{
		transform.parent.gameObject.SetActive (false);
	}
}
