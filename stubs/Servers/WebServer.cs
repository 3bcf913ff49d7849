// Stand-in for the game's web server (the Config.*_URL paths and NOTIFICATION_SERVER/register) on
// http://127.0.0.1:<port>/. Users are kept in memory and made only from what is sent (guest login, Facebook
// and Steam registration) and from settings["user"] (<nickname>:<password>, a registered account); the coin
// balance grows by what /Users/mobilecoins is sent. Reports and push registrations are accepted and printed.
// A promotion (settings["getpromo"]) or the rating flag (settings["enableglass"]) is answered only when set.
// Path values come as /key/value pairs after the first two segments, POST values as a form.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace Servers
{
	public class WebServer
	{
		class User
		{
			public int id, coins, age, elo_points, role;
			public string nickname, password = "", first_name = "", last_name = "", avatar_thumb = "", gender = "", external_id = "0";
			[JsonIgnore] public string email = "";
		}

		public Dictionary<string, string> settings = new Dictionary<string, string>();
		private List<User> users = new List<User>();
		private Dictionary<string, string> tokens = new Dictionary<string, string>();
		private HttpListener http = new HttpListener();
		private TextWriter log;

		public WebServer(int port, TextWriter log)
		{
			http.Prefixes.Add("http://127.0.0.1:" + port + "/");
			this.log = log;
		}

		public void Start()
		{
			string[] account = settings.GetValueOrDefault("user", "").Split(':', 2);
			if (account.Length == 2) Add(new User { nickname = account[0], password = account[1], role = 2 });
			http.Start();
			new System.Threading.Thread(Serve) { IsBackground = true }.Start();
		}

		private void Serve()
		{
			while (true)
			{
				HttpListenerContext ctx = http.GetContext();
				try
				{
					NameValueCollection f = HttpUtility.ParseQueryString(new StreamReader(ctx.Request.InputStream).ReadToEnd());
					f.Add(ctx.Request.QueryString);
					string[] seg = ctx.Request.Url.AbsolutePath.Trim('/').Split('/').Select(Uri.UnescapeDataString).ToArray();
					// The last key takes the rest of the path (a Steam avatar is base64 and may hold '/').
					for (int i = 2; i + 1 < seg.Length; i += 2) f[seg[i]] = i + 3 < seg.Length ? seg[i + 1] : string.Join("/", seg.Skip(i + 1));
					string answer = Answer(string.Join("/", seg.Take(2)), f);
					byte[] body = Encoding.UTF8.GetBytes(answer ?? "not found");
					ctx.Response.StatusCode = answer == null ? 404 : 200;
					ctx.Response.OutputStream.Write(body, 0, body.Length);
					ctx.Response.Close();
				}
				catch (Exception e)
				{
					log.WriteLine("[web] " + ctx.Request.Url + ": " + e.Message);
					ctx.Response.Abort();
				}
			}
		}

		private string Answer(string path, NameValueCollection f)
		{
			User u;
			switch (path)
			{
				case "Auth/loginmobile":
					u = users.Find(x => x.nickname == f["username"] && (f["password"] != null ? x.password == f["password"] : x.external_id == f["external_id"]));
					return u == null ? "1" : JsonConvert.SerializeObject(u);
				case "Auth/guestmobilelogin":
					return JsonConvert.SerializeObject(Add(new User { nickname = "Guest" + (users.Count + 1), password = NewPassword(), role = 1 }));
				case "Auth/registermobilefacebook":
					if (f["id"] == null) return "1";
					u = users.Find(x => x.external_id == f["id"]) ?? Add(new User { nickname = "f_" + f["id"], external_id = f["id"], email = f["email"] ?? "",
						gender = f["gender"] ?? "", first_name = f["first_name"] ?? "", last_name = f["last_name"] ?? "", role = 2 });
					return "9," + u.nickname + "," + u.external_id + "," + u.id;
				case "Auth/registersteam":
					u = users.Find(x => x.external_id == f["id"]);
					if (u == null)
					{
						if (string.IsNullOrEmpty(f["username"]) || users.Exists(x => x.nickname == f["username"])) return "nickname_taken";
						string avatar = "";
						try { avatar = Encoding.UTF8.GetString(Convert.FromBase64String(f["avatar"])); } catch (Exception) { }
						u = Add(new User { nickname = f["username"], external_id = f["id"], first_name = f["name"] ?? "", avatar_thumb = avatar, role = 2 });
					}
					return "9," + u.nickname + "," + u.id + "," + u.external_id + "," + u.coins + "," + u.elo_points;
				case "Auth/mobileforgot":
					u = users.Find(x => x.email != "" && x.email == f["email"]);
					if (u == null) return "1";
					u.password = NewPassword();
					log.WriteLine("[web] new password of " + u.nickname + " sent to " + u.email);
					return "9";
				case "Auth/steamfriendsonrento":
					string[] ids = (f["steam_ids"] ?? "").Split(',');
					return JsonConvert.SerializeObject(users.Where(x => ids.Contains(x.external_id)).Select(x => new { x.id, x.external_id, avatar = x.avatar_thumb, x.nickname }));
				case "Users/changemobileusername":
					u = users.Find(x => x.id.ToString() == f["id"]);
					string nick = f["new_nickname"] ?? "";
					if (u == null) return "not_logged";
					if (nick.Length < 4) return "invalid_nickname";
					if (users.Exists(x => x.nickname == nick && x != u)) return "nickname_taken";
					u.nickname = nick;
					return "ok";
				case "Users/mobilecoins":
					u = users.Find(x => x.id.ToString() == f["userID"]);
					if (u == null) return null;
					u.coins += int.Parse(f["reload"]);
					return u.coins.ToString();
				case "Help/gameerr":
				case "register":
					log.WriteLine("[web] " + path + ": " + string.Join(" | ", f.AllKeys.Select(k => k + "=" + f[k])));
					return "ok";
				case "Games/getpromo":
				case "Games/enableglass":
					return settings.GetValueOrDefault(path.Substring(6), "");
				case "Games/top100":
				case "Games/topperiod":
					return JsonConvert.SerializeObject(users.OrderByDescending(x => x.elo_points).Take(100).Select(x => new { x.nickname, x.elo_points }));
				case "Facebook/loginregisterdesktopapp":
					tokens[f["state"] ?? ""] = f["code"] ?? "";
					return "ok";
				case "Facebook/desktopappgettoken":
					return tokens.GetValueOrDefault(f["key"] ?? "", "not_exist");
			}
			return null;
		}

		private User Add(User u)
		{
			u.id = users.Count + 1;
			users.Add(u);
			return u;
		}

		private static string NewPassword()
		{
			return Guid.NewGuid().ToString("N").Substring(0, 8);
		}
	}
}
