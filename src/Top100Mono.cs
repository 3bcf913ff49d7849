using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SimpleLongJSON;

/// <summary>
/// Lobby rankings. The web server answers a JSON array of players, best first, each with nickname
/// and elo_points. The all-time list comes from TOP100_URL, the week and month lists from
/// RANKINGS_URL followed by the period.
/// </summary>
public class Top100Mono : MonoBehaviour
{
    void Start()
    {
        Utils.addEventListener(transform.Find("CloseImage").GetComponent<Image>(), onClose, EventTriggerType.PointerClick);
        transform.Find("Top100Button").GetComponent<Button>().onClick.AddListener(() => { load(Config.TOP100_URL); });
        transform.Find("WeekButton").GetComponent<Button>().onClick.AddListener(() => { load(Config.RANKINGS_URL + "week"); });
        transform.Find("MonthButton").GetComponent<Button>().onClick.AddListener(() => { load(Config.RANKINGS_URL + "month"); });
    }

    public void show()
    {
        load(Config.TOP100_URL);
    }

    void load(string url)
    {
        Text list = transform.Find("ListText").GetComponent<Text>();
        list.text = Texts.inst.get("Loading..");

        WWWClient client = new WWWClient(this, url);
        client.OnDone = delegate(WWW www)
        {
            JSONNode ranks = JSON.Parse(www.text);
            string text = string.Empty;
            for (int i = 0; i < ranks.Count; i++)
            {
                text += (i + 1) + ". " + ranks[i]["nickname"].Value + "  " + ranks[i]["elo_points"].Value + "\n";
            }
            list.text = text;
        };
        client.OnFail = delegate(WWW www)
        {
            list.text = Texts.inst.get("Connection failed. Please try again");
        };
        client.Request();
        client.Timeout = 8;
    }

    void onClose(Image img)
    {
        transform.parent.gameObject.SetActive(false);
    }
}
