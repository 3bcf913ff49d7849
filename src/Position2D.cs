/*
 * Moves a UI element between a saved 3D position and a 2D position picked from the screen aspect
 * ratio. The first set2D call copies the element's current anchored position into position3D,
 * unless it already holds a nonzero value, and sets recorded3D so later calls keep that saved
 * value. set3D then restores it, and setView chooses between the two.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using Oblalin.Model;

public class Position2D : MonoBehaviour {

	public Vector2 position2D;
	public Vector2 position2D_4_3;
	public Vector2 position2D_3_2;
	public Vector2 position2D_5_3;
    public Vector2 position3D = new Vector2(0, 0);
    private bool recorded3D;

	// Use this for initialization
	void Start () {
        if(transform.parent.gameObject.name == "RentPanel")
        {
        }
	}

    public void setView(bool is3D)
    {
        if (is3D)
            set3D();
        else
            set2D();
    }

    public void set3D()
    {
        RectTransform rect = GetComponent<RectTransform>();
        // A (0,0) value that set2D did not record means no position has been recorded yet.
        if (recorded3D || position3D.x != 0 || position3D.y != 0)
        {
            rect.anchoredPosition = position3D;
        }
    }

    public void set2D()
    {
        RectTransform rect = GetComponent<RectTransform>();

        if(!recorded3D && position3D.x == 0 && position3D.y == 0)
            position3D = new Vector2(rect.anchoredPosition.x, rect.anchoredPosition.y);
        recorded3D = true;

        // Width over height picks the layout: 1024x768 gives 1.333, which is in the 4/3 band;
        // 1920x1080 gives 1.778 and falls to the default; 1280x800 gives 1.6, which no band
        // covers, so it also uses position2D.
        double screenRatio = (double)Screen.width / (double)Screen.height;

        if (screenRatio < 1.34f && screenRatio > 1.32f)//4/3
        {
            rect.anchoredPosition = position2D_4_3;
        }
        else if (screenRatio > 1.48f && screenRatio < 1.55f)//3/2
        {
            rect.anchoredPosition = position2D_3_2;
        }
        else if (screenRatio > 1.65f && screenRatio < 1.68f)//5/3
        {
            rect.anchoredPosition = position2D_5_3;
        }
        else//16/9
        {
            rect.anchoredPosition = position2D;
        }
    }

	// Update is called once per frame
	void Update () {
	
	}
}
