/*
 * Shows an achievement-unlocked panel for one server achievement record and lets the player
 * dismiss it. Start wires a click on the child CloseImage to onClose, which destroys the parent
 * object, so the panel must sit under a container that holds the whole popup. setData finds
 * children by name and fills them with localized texts, progress counts, saved XP, rewards and an
 * icon loaded by achievement id.
 */
using UnityEngine;
using Oblalin.Client;
using Oblalin.Server;
using UnityEngine.UI;

public class AchievementMono : MonoBehaviour {

	void Start () {
		Utils.addEventListener(this.transform.Find("CloseImage").GetComponent<Image>(), onClose, UnityEngine.EventSystems.EventTriggerType.PointerClick);
	}
	
	void Update () {
		
	}
	public void setData(Oblalin.Server.Achievement a) {
		this.transform.Find("TitleText").GetComponent<Text>().text=Texts.inst.get("achievement");
		this.transform.Find("SubTitleText").GetComponent<Text>().text=Texts.inst.get("achievement_unlocked");
		this.transform.Find("Text").GetComponent<Text>().text=Texts.inst.get(a.id);
		int tr=AchievementsManager.getInstance().numTotalAchievements;
		int cr=AchievementsManager.getInstance().numCompletedAchievements;
		this.transform.Find("TotalProgressText").GetComponent<Text>().text=Texts.inst.get("completed") +" "+cr+"/"+tr;
		// The XP shown is the saved PlayerPrefs value under "xp", defaulting to 0, and is separate
		// from the reward a.xp shown below.
		this.transform.Find("XPTotalProgressText").GetComponent<Text>().text=Texts.inst.get("XP")+ " " +PlayerPrefs.GetInt("xp",0);
		// Resources.Load returns null when no sprite exists at that path, which leaves the Image
		// without a sprite.
		this.transform.Find("IconImage").GetComponent<Image>().sprite=Resources.Load<Sprite>("Images/Achievements/"+a.id);
		this.transform.Find("XPText").GetComponent<Text>().text="+ "+a.xp;
		this.transform.Find("CashIconText").GetComponent<Text>().text="+ "+a.coinsGive;

	}


	private void onClose(Image img=null) {
		Destroy(this.gameObject.transform.parent.gameObject);
	}
}
