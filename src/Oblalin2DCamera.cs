using UnityEngine;

/// <summary>
/// The board's top-down camera. The board is framed for 16:9; on narrower screens the view is
/// widened so the whole board stays visible.
/// </summary>
public class Oblalin2DCamera : MonoBehaviour
{
	private float baseSize = 0f;

	public void updateGame()
	{
		Camera cam = GetComponent<Camera>();
		// The size set in the scene is recorded on the first call, as Position2D does with positions.
		if (baseSize == 0f)
		{
			baseSize = cam.orthographicSize;
		}
		float aspect = (float)Screen.width / (float)Screen.height;
		cam.orthographicSize = baseSize * System.Math.Max(1f, (16f / 9f) / aspect);
	}
}
