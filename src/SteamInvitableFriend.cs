/// <summary>
/// Holds one Steam friend for the invite list: the Steam id as text, persona name, Steam image
/// handle for the avatar, and whether it is selected for invitation.
/// </summary>
public class SteamInvitableFriend
{
    public SteamInvitableFriend(string id, string name, int avatarHandler)
    {
        this.id = id;
        this.name = name;
        this.avatarHandler = avatarHandler;
    }

    public SteamInvitableFriend()
    {
    }
    public string id
    {
        get;
        set;
    }
    public string name
    {
        get;
        set;
    }
    public int avatarHandler
    {
        get;
        set;
    }
    public bool selected
    {
        get;
        set;
    }
}
