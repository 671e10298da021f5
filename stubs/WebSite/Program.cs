// Stand-in for the web site the app talks to (a sign-in and gallery service: accounts, render uploads,
// latest version) and for the community listing (JSON with images). Neither is rebuilt: this answers
// the paths the scripts request, in the `key:value` lines webData.GET parses, with users in memory.
// Start: dotnet run --project stubs/WebSite -- <port> <latest version>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

public static class Program
{
    class User
    {
        public int id;
        public string name, email, password, randKey;
        public bool activated;
    }

    class Render
    {
        public int id, userId;
        public string name, path;
        public byte[] bytes;
    }

    static readonly List<User> users = new List<User>();
    static readonly List<Render> renders = new List<Render>();
    static readonly object gate = new object();
    static readonly string folder = Path.Combine(AppContext.BaseDirectory, "community");
    static string version;
    static int lastUserId, lastRenderId;

    public static void Main(string[] args)
    {
        version = args.Length > 1 ? args[1] : "1.0";
        WebApplicationBuilder builder = WebApplication.CreateBuilder();
        builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
        WebApplication app = builder.Build();
        app.Map("{**path}", async (HttpContext ctx) =>
        {
            byte[] upload = null;
            if (ctx.Request.HasFormContentType)
            {
                IFormFile file = (await ctx.Request.ReadFormAsync()).Files["uploaded_file"];
                if (file != null)
                {
                    MemoryStream ms = new MemoryStream();
                    await file.CopyToAsync(ms);
                    upload = ms.ToArray();
                }
            }
            lock (gate) return Answer(ctx, upload);
        });
        app.Run("http://127.0.0.1:" + (args.Length > 0 ? args[0] : "5123"));
    }

    static IResult Answer(HttpContext ctx, byte[] upload)
    {
        string path = ctx.Request.Path.Value;
        string file = path.Substring(path.LastIndexOf('/') + 1);
        Dictionary<string, string> q = Parse(ctx.Request.QueryString.Value, false);

        if (file.EndsWith(".json")) return Listing(ctx, q);
        Render stored = renders.Find(r => "/" + r.path == path);
        if (stored != null) return Results.Bytes(stored.bytes, stored.path.EndsWith(".png") ? "image/png" : "image/jpeg");
        if (path == "/community/" + file && file.EndsWith(".png") && File.Exists(Path.Combine(folder, file)))
            return Results.Bytes(File.ReadAllBytes(Path.Combine(folder, file)), "image/png");

        if (file == "auth.php" && Get(q, "auth") == "getrandkey")
        {
            User u = users.Find(x => x.name == Get(q, "username"));
            if (u == null) return Lines("rand_key:null");
            u.randKey = RandomText(16);
            return Lines("rand_key:" + Encrypt(u.randKey, u.password));
        }
        if (file != "actions.php" && file != "upload.php") return Results.NotFound();

        User sender = null;
        if (q.ContainsKey("data"))
        {
            // webData.encData: Enc(Enc(inner query, rand_key), password); Cam.uploadRender escapes its values.
            sender = users.Find(x => x.name == Get(q, "username"));
            string inner = sender == null || sender.randKey == null ? null : Decrypt(q["data"], sender.password);
            inner = inner == null ? null : Decrypt(inner, sender.randKey);
            if (inner == null && file == "actions.php")
                return Lines("logged_in:false", "passwordchanged:false", "renamed:false", "deleted:false");
            q = Parse(inner, file == "upload.php");
        }

        if (file == "upload.php")
        {
            if (sender == null || upload == null || Get(q, "username") != sender.name || Get(q, "password") != sender.password)
                return Results.StatusCode(403);
            Render r = new Render { id = ++lastRenderId, userId = sender.id, bytes = upload };
            r.name = new string(Get(q, "projectname").Where(c => ":,&\n".IndexOf(c) < 0).ToArray());
            r.path = "gallery/uploads/" + r.id + (upload.Length > 0 && upload[0] == 0x89 ? ".png" : ".jpg");
            renders.Add(r);
            return Lines("uploaded:true");
        }

        User named = users.Find(x => x.name == Get(q, "username"));
        bool passwordOk = named != null && named.password == Get(q, "password");
        switch (Get(q, "action"))
        {
            case "connected":
                return Lines("connected:true");
            case "getsculptplusversion":
                return Lines("version:" + version);
            case "newuser":
                if (named != null) return Lines("usernameExist:true");
                if (users.Exists(x => x.email == Get(q, "email"))) return Lines("emailExist:true");
                User created = new User { id = ++lastUserId, name = Get(q, "username"), email = Get(q, "email"), password = NewPassword() };
                users.Add(created);
                Mail(created);
                return Lines("signed_up:true");
            case "login":
                if (!passwordOk) return Lines("logged_in:false");
                bool activates = !named.activated;
                named.activated = true;
                return Lines("logged_in:true", "userId:" + named.id, "username:" + named.name, "activated:" + (activates ? "true" : "false"));
            case "resendemail":
                User byMail = users.Find(x => x.email == Get(q, "email"));
                if (byMail == null) return Lines("emailExist:false");
                if (byMail.activated) return Lines("active:true");
                Mail(byMail);
                return Lines("sent:true");
            case "changepassword":
                if (!passwordOk) return Lines("passwordchanged:false");
                named.password = Get(q, "newpassword");
                return Lines("passwordchanged:true");
            case "renameuser":
                string newName = Get(q, "newusername");
                if (!passwordOk || newName == "" || users.Exists(x => x.name == newName)) return Lines("renamed:false");
                named.name = newName;
                return Lines("renamed:true");
            case "getrenders":
                List<Render> mine = renders.FindAll(r => r.userId.ToString() == Get(q, "userid"));
                if (mine.Count == 0) return Lines("found:false");
                return Lines("found:true", "renderimages:" + string.Concat(mine.Select(r => r.id + "&" + r.name + "&" + r.path + ",")));
            case "deleterender":
                int removed = renders.RemoveAll(r => r.id.ToString() == Get(q, "renderid") && r.userId.ToString() == Get(q, "userid"));
                return Lines("deleted:" + (removed > 0 ? "true" : "false"));
        }
        return Results.NotFound();
    }

    // The community listing: entries from community/entries.json after the one named by `after`, at most `limit`.
    static IResult Listing(HttpContext ctx, Dictionary<string, string> q)
    {
        JsonArray entries = JsonNode.Parse(File.ReadAllText(Path.Combine(folder, "entries.json"))).AsArray();
        string site = ctx.Request.Scheme + "://" + ctx.Request.Host.Value;
        int start = 0;
        if (q.ContainsKey("after"))
        {
            start = entries.Count;
            for (int i = 0; i < entries.Count; i++)
            {
                if ((string)entries[i]["name"] == q["after"]) start = i + 1;
            }
        }
        int limit = int.TryParse(Get(q, "limit"), out int l) ? l : 25;
        JsonArray children = new JsonArray();
        string after = null;
        for (int i = start; i < entries.Count && children.Count < limit; i++)
        {
            JsonObject data = entries[i].DeepClone().AsObject();
            foreach (string key in new[] { "url", "thumbnail" })
            {
                if (((string)data[key]).StartsWith("/")) data[key] = site + (string)data[key];
            }
            children.Add(new JsonObject { ["kind"] = "t3", ["data"] = data });
            after = i < entries.Count - 1 ? (string)data["name"] : null;
        }
        JsonObject listing = new JsonObject
        {
            ["kind"] = "Listing",
            ["data"] = new JsonObject { ["after"] = after, ["children"] = children }
        };
        return Results.Text(listing.ToJsonString(), "application/json");
    }

    static Dictionary<string, string> Parse(string query, bool unescape)
    {
        Dictionary<string, string> q = new Dictionary<string, string>();
        foreach (string pair in (query ?? "").TrimStart('?').Split('&'))
        {
            int i = pair.IndexOf('=');
            if (i > 0) q[pair.Substring(0, i)] = unescape ? Uri.UnescapeDataString(pair.Substring(i + 1)) : pair.Substring(i + 1);
        }
        return q;
    }

    static string Get(Dictionary<string, string> q, string key)
    {
        return q.TryGetValue(key, out string v) ? v : "";
    }

    static IResult Lines(params string[] lines)
    {
        return Results.Text(string.Join("\n", lines), "text/plain");
    }

    static void Mail(User u)
    {
        Console.WriteLine("Mail to " + u.email + ": password for " + u.name + " is " + u.password);
    }

    static string NewPassword()
    {
        string pw;
        do pw = RandomText(10); while (!pw.Any(char.IsDigit) || !pw.Any(char.IsLetter));
        return pw;
    }

    static string RandomText(int length)
    {
        const string chars = "abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
        return new string(Enumerable.Range(0, length).Select(i => chars[Random.Shared.Next(chars.Length)]).ToArray());
    }

    // Same AES scheme as `enc` in webData.cs: key = SHA-256 of the ASCII password, zero IV, CBC, PKCS7, base64.
    static string Encrypt(string text, string password)
    {
        Aes aes = Aes.Create();
        aes.Key = SHA256.HashData(Encoding.ASCII.GetBytes(password));
        return Convert.ToBase64String(aes.EncryptCbc(Encoding.ASCII.GetBytes(text), new byte[16]));
    }

    static string Decrypt(string base64, string password)
    {
        try
        {
            Aes aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.ASCII.GetBytes(password));
            return Encoding.ASCII.GetString(aes.DecryptCbc(Convert.FromBase64String(base64), new byte[16]));
        }
        catch (Exception)
        {
            return null;
        }
    }
}
