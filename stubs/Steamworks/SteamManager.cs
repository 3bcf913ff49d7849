// Stand-in for the Steamworks.NET SteamManager script: the Steam client is not running on this machine,
// so Steam is never initialized.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized
    {
        get { return false; }
    }
}
