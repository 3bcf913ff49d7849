/*
 * Places a UI element at one of eight anchored positions set in the inspector, chosen by the
 * screen aspect ratio band and by whether the 3D or 2D layout is wanted. Start applies the 3D
 * layout once, and callers switch later by calling setPos.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.Model;

public class PositionRatioFull : MonoBehaviour {

	public Vector2 position2D_16_9;
	public Vector2 position2D_4_3;
	public Vector2 position2D_3_2;
	public Vector2 position2D_5_3;

    public Vector2 position3D_16_9;
    public Vector2 position3D_4_3;
    public Vector2 position3D_3_2;
    public Vector2 position3D_5_3;

    // Use this for initialization
    void Start () {
        setPos(true);
	}

    public void setPos(bool is3D)
    {
        RectTransform rect = GetComponent<RectTransform>();

        // The bands are the same as in Position2D. A ratio outside the 4/3, 3/2 and 5/3 windows,
        // such as 1.6 for 1280x800, uses the 16/9 pair.
        double screenRatio = (double)Screen.width / (double)Screen.height;

        if (screenRatio < 1.34f && screenRatio > 1.32f)//4/3
        {
            rect.anchoredPosition = is3D ? position3D_4_3 : position2D_4_3;
        }
        else if (screenRatio > 1.48f && screenRatio < 1.55f)//3/2
        {
            rect.anchoredPosition = is3D ? position3D_3_2 : position2D_3_2;
        }
        else if (screenRatio > 1.65f && screenRatio < 1.68f)//5/3
        {
            rect.anchoredPosition = is3D ? position3D_5_3 : position2D_5_3;
        }
        else//16/9
        {
            rect.anchoredPosition = is3D ? position3D_16_9 : position2D_16_9;
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
