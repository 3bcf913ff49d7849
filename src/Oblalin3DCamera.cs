using UnityEngine;

/// <summary>
/// The board's perspective camera; like Oblalin2DCamera it widens its view on screens narrower
/// than 16:9.
/// </summary>
public class Oblalin3DCamera : MonoBehaviour
{
	private float baseFieldOfView = 0f;

	public void updateGame()
	{
		Camera cam = GetComponent<Camera>();
		if (baseFieldOfView == 0f)
		{
			baseFieldOfView = cam.fieldOfView;
		}
		float aspect = (float)Screen.width / (float)Screen.height;
		cam.fieldOfView = baseFieldOfView * System.Math.Max(1f, (16f / 9f) / aspect);
	}
}
