/*
 * Static state for switching scenes. Each Load overload swaps the shared parameter dictionary and
 * sets OblalinMonoBehaviour.pendingScene. Later code reads the values through getParam, isParamSet
 * or getSceneParameters, and setParam adds to the current dictionary.
 */
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.UI;
using Oblalin.Client;

/// <summary>
/// Static scene switcher. Loading only records the target in OblalinMonoBehaviour.pendingScene, and
/// the parameters stay readable until the next Load replaces them.
/// </summary>
public static class Scenes
{
	public static string currentSceneName = "InitScene";
	
	private static Dictionary<string, string> parameters;
	

	/// <summary>
	/// Stores the caller's dictionary as given. A null argument clears all parameters, so later
	/// getParam calls return empty strings.
	/// </summary>
	public static void Load (string sceneName, Dictionary<string, string> parameters = null)
	{
		Scenes.parameters = parameters;
		OblalinMonoBehaviour.pendingScene = sceneName;
	}

	public static void Load (string sceneName, string paramKey, string paramValue) {
		parameters = new Dictionary<string, string>();
		parameters.Add (paramKey, paramValue);
		OblalinMonoBehaviour.pendingScene = sceneName;
	}

	/// <summary>
	/// Passing the same key twice makes Dictionary.Add throw before pendingScene is set.
	/// </summary>
	public static void Load (string sceneName, string paramKey1, string paramValue1, string paramKey2, string paramValue2) {
		parameters = new Dictionary<string, string>();
		parameters.Add (paramKey1, paramValue1);
		parameters.Add (paramKey2, paramValue2);
		OblalinMonoBehaviour.pendingScene = sceneName;
	}


	public static Dictionary<string, string> getSceneParameters()
	{
		return Scenes.parameters;
	}

	/// <summary>
	/// A missing map and a missing key both give string.Empty, so an unset key looks like one set
	/// to an empty value; isParamSet tells them apart.
	/// </summary>
	public static string getParam (string paramKey) {
		if (parameters == null || !parameters.ContainsKey (paramKey))
		{
			return string.Empty;
		}
		return parameters[paramKey];
	}

	public static bool isParamSet (string paramKey) {
		if (parameters == null) {
			return false;
		}
		return parameters.ContainsKey(paramKey);
	}

	/// <summary>
	/// Dictionary.Add throws if the key is already present, including keys from the last Load.
	/// </summary>
	public static void setParam (string paramKey, string paramValue) {
		if (parameters == null) {
			parameters = new Dictionary<string, string>();
		}
		parameters.Add (paramKey, paramValue);
	}
}
