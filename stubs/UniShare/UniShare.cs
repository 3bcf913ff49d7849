// Stand-in for the UniShare native-share plugin: this machine has no share sheet, so sharing does
// nothing beyond keeping the values it was given.
using UnityEngine;

public class UniShare : MonoBehaviour
{
    public Texture2D createdTexture;

    public string ShareText;

    public void ShareNativeImage(string text) { }
}
