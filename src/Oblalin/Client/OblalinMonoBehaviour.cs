/*
 * Runs per-frame client work for the active scene script. Awake registers the instance as the
 * model's current scene, and each Update calls OblalinUpdate. That loop first performs any
 * requested scene change, then pumps the game and watch connections, then handles at most one
 * queued server packet. pendingScene and globalCommandsQueue are static, so any code can request a
 * scene or enqueue a command, and the next running instance processes it.
 */
using UnityEngine;
using System.Collections.Generic;
using Oblalin.Client;
using Oblalin.Server;
using Elnovex;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace Oblalin.Client {
	/// <summary>
	/// Base behaviour for scene scripts; subclasses that override OblalinUpdate must call the base to
	/// keep scene switching, connection polling and the command queue running.
	/// </summary>
	public class OblalinMonoBehaviour : MonoBehaviour {
		/// <summary>
		/// Shared singleton model, so every scene script sees the same connections and flags.
		/// </summary>
		private ModelLocator model = ModelLocator.getInstance();

		public static string pendingScene=string.Empty;
		public static List<FireSocket.Packets.Packet> globalCommandsQueue=new List<FireSocket.Packets.Packet>();

		protected virtual void Awake() {
			this.model.currentMonoScene = this;
		}

		protected virtual void OblalinUpdate() {
			if(OblalinMonoBehaviour.pendingScene!=string.Empty) {
				Utils.trace("[SCENE] "+OblalinMonoBehaviour.pendingScene);
				// Assumes a root object named "Scripts" with a MonoBehaviour; if it is absent, scripts
				// is null and the switch throws.
				GameObject scripts=GameObject.Find("/Scripts");
				MonoBehaviour m=scripts.GetComponent<MonoBehaviour>();
				// Called through reflection, and only if found, so scene scripts need not define
				// OnSceneExit. It runs before the load, while the old scene still exists.
				MethodInfo onSceneExit = m.GetType().GetMethod("OnSceneExit", BindingFlags.Instance | BindingFlags.Public);
				if(onSceneExit!=null) onSceneExit.Invoke(m, new object[] {});
				if(OblalinMonoBehaviour.pendingScene=="MonopolyScene") Application.runInBackground=true;
				Scenes.currentSceneName=OblalinMonoBehaviour.pendingScene;
				SceneManager.LoadScene(OblalinMonoBehaviour.pendingScene,LoadSceneMode.Single);
				// Cleared after the load call so each request switches scenes only once.
				OblalinMonoBehaviour.pendingScene=string.Empty;
			}
			if(this.model.connection != null) this.model.connection.update();
			if(this.model.watchConnection != null) this.model.watchConnection.update();
			// Handles one packet per frame. For example, three queued commands take three frames
			// to process.
			if(OblalinMonoBehaviour.globalCommandsQueue.Count>0) {
				FireSocket.Packets.Packet p=OblalinMonoBehaviour.globalCommandsQueue[0];
				OblalinMonoBehaviour.globalCommandsQueue.RemoveAt(0);
				handleCommand(p.name, p.message);
			}
		}

		void handleCommand(string name, FireSocket.Packets.Message message) {
			if(name == FireSocket.Packets.Commands.ACCEPT_FB_GAME_RESPONSE) {
				FireSocket.Packets.Incoming.FBGameResponseCmd gameResp=(FireSocket.Packets.Incoming.FBGameResponseCmd)message;
				ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("Do you accept a new game from") +" "+ gameResp.creatorNickname + " ?", Texts.inst.get("Yes") , Texts.inst.get("No"), delegate(int buttonIndex) {
					if(buttonIndex==0) {
						if(this.model.connection != null) {
							this.model.connection.Send("fb game response", new FireSocket.Packets.FBInviteGameResponse(true, gameResp.creatorID));
							// The waiting flag is set only when the acceptance is actually sent
							// over a live connection.
							this.model.facebookWaiting=true;
						}
					} else {
						if(this.model.connection != null) this.model.connection.Send("fb game response", new FireSocket.Packets.FBInviteGameResponse(false, gameResp.creatorID));
					}
				});
			} else if(name == FireSocket.Packets.Commands.FB_GAME_ABORTED_RESPONSE) {
				FireSocket.Packets.Incoming.FBGameAbortedCmd gameResp=(FireSocket.Packets.Incoming.FBGameAbortedCmd)message;
				this.model.facebookWaiting=false;
				// An abandoner id of "0" or empty means no player left, so the localized timeout
				// text replaces the nickname.
				string abandonerName=((gameResp.abandonerID!="0" && gameResp.abandonerID!=string.Empty)?gameResp.abandonerNickname:Texts.inst.get("timeout"));
				ElnovexSingleton<PopupManager>.instance.ShowPopup(Texts.inst.get("The game is aborted by") +" "+ abandonerName);
			}
		}

		// Update is called once per frame
		void Update () {
			OblalinUpdate();
		}
	}
}
