/// <summary>
/// Holds one invitable Facebook friend, with a string id, name, avatar URL, and whether the next
/// app request includes them.
/// </summary>
public class InvitableFriend {
    public InvitableFriend(string id, string name, string avatarUrl) {
        this.id = id;
        this.name = name;
        this.avatarURL = avatarUrl;
    }
    public InvitableFriend() {
    }

    public string id { get; set; }
    public string name { get; set; }

    public string avatarURL { get; set; }
    public bool selected { get; set; }
}
