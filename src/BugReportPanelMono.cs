/*
 * Sends the typed text as a report, tagged by where the panel was opened from, then hides the
 * panel's parent and shows a thank-you popup. onShow must run before each use: it sets the in-game
 * flag that picks the path and clears the old text.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Elnovex;

/// <summary>
/// Problem report / feedback form. The text goes to the web server through
/// ModelLocator.reportProblem; from a running game the game server's log is fetched first.
/// </summary>
public class BugReportPanelMono : MonoBehaviour
{
    private ModelLocator _model = ModelLocator.getInstance();
    private bool inGame;

    void Start()
    {
        transform.Find("SendButton").GetComponent<Button>().onClick.AddListener(() => { onSend(); });
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
    }

    public void onShow(bool inGame)
    {
        this.inGame = inGame;
        transform.Find("InputField").GetComponent<InputField>().text = string.Empty;
    }

    void onSend()
    {
        string msg = transform.Find("InputField").GetComponent<InputField>().text;
        // Empty text sends nothing and leaves the panel open.
        if (msg.Length == 0)
        {
            return;
        }
        if (inGame)
        {
            // The coroutine runs on the model's view, not on this panel, so hiding the panel below
            // does not stop it.
            _model.view.StartCoroutine(_model.view.GetServerLogAndReport("[USER REPORT] " + msg));
        }
        else
        {
            _model.reportProblem("[USER FEEDBACK] " + msg);
        }
        onClose(null);
        PopupManager.instance.ShowPopup(Texts.inst.get("Thank you!"));
    }

    void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
