using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Shows the code a TV enters in CastScene to watch this game: the board's place in
/// ModelLocator.gameTypes counted from 1, then the room id.
/// </summary>
public class CastPanelMono : MonoBehaviour
{
    private ModelLocator _model = ModelLocator.getInstance();

    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
    }

    public void onShow()
    {
        transform.Find("CodeText").GetComponent<Text>().text = (Array.IndexOf(_model.gameTypes, _model.gameType) + 1) + string.Empty + _model.roomID;
    }

    void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
