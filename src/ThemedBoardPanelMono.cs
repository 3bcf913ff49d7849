using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Advert for the themed boards, shown in the menu once per install.
/// </summary>
public class ThemedBoardPanelMono : MonoBehaviour
{
    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
    }

    /// <summary>
    /// Returns whether the panel appeared: false once it has been shown before.
    /// </summary>
    public bool show()
    {
        if (PlayerPrefs.GetInt("themedBoardsShown", 0) == 1)
        {
            return false;
        }
        PlayerPrefs.SetInt("themedBoardsShown", 1);

        transform.parent.gameObject.SetActive(true);
        Text title = transform.Find("TitleText").GetComponent<Text>();
        title.text = Texts.inst.get(title.text);
        Text message = transform.Find("MessageText").GetComponent<Text>();
        message.text = Texts.inst.get(message.text);
        return true;
    }

    void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
