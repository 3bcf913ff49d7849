/// <summary>
/// Holds one friend entry: id and name as text, an avatar URL, an integer online status and a
/// selection flag. The full constructor sets every field; the empty one leaves them at their
/// defaults.
/// </summary>
public class SteamFriend
{
    public SteamFriend(string id, string name, string avatarUrl, int online = 0, bool selected = false)
    {
        this.id = id;
        this.name = name;
        this.avatarURL = avatarUrl;
        this.online = online;
        this.selected = selected;
    }

    public SteamFriend()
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
    public string avatarURL
    {
        get;
        set;
    }
    public int online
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
