/// <summary>
/// Holds one Facebook friend who can join a table: numeric id, name, avatar URL, server status
/// where 2 means active, and whether Start should include them.
/// </summary>
public class GameFriend {
    public GameFriend(long id, string name, string avatarUrl, int online = 0, bool selected = false) {
        this.id = id;
        this.name = name;
        this.avatarURL = avatarUrl;
        this.online = online;
        this.selected = selected;
    }

    public GameFriend() {
    }

    public long id { get; set; }
    public string name { get; set; }
    public string avatarURL { get; set; }
    public int online { get; set; } //0=na 1=busy 2=active
    public bool selected { get; set; }
}
