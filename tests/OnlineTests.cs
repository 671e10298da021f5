// Tests of the online jobs (account, uploads, update check, community renders) against the web
// stand-in (stubs/WebSite), started by each test as a process on a free loopback port.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The web stand-in as a process; while it runs, SCULPT_WEB_BASE points the app at it.</summary>
sealed class WebSiteProcess : IDisposable
{
    readonly Process process;
    /// <summary>
    /// Console lines arrive on the output event's thread, so every read and write takes the lock.
    /// </summary>
    readonly List<string> lines = new List<string>();

    public WebSiteProcess(string version = "1.0")
    {
        // Port 0 makes the system pick a free port; it is read and then released, so the server
        // can bind to it.
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string port = ((IPEndPoint)free.LocalEndpoint).Port.ToString();
        free.Stop();
        string dll = typeof(WebSiteProcess).Assembly.GetCustomAttributes<AssemblyMetadataAttribute>().First(a => a.Key == "WebSite").Value;
        // The server is given the dll path, the port and the version it reports.
        ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, ArgumentList = { dll, port, version } };
        process = Process.Start(start);
        // Handlers are attached before BeginOutputReadLine, which starts delivering lines; a null
        // line (end of output) is stored as empty.
        process.OutputDataReceived += (s, e) => { lock (lines) lines.Add(e.Data ?? string.Empty); };
        process.BeginOutputReadLine();
        // Blocks until the server says it is listening, at most 600 × 50 ms = 30 s, and only then
        // points the app at it.
        Line("Now listening");
        Environment.SetEnvironmentVariable("SCULPT_WEB_BASE", "http://127.0.0.1:" + port);
    }

    /// <summary>The last line of the server's console holding the text (waits for it).</summary>
    string Line(string text)
    {
        for (int i = 0; i < 600; i++)
        {
            lock (lines)
            {
                // The last match is taken, so a newer mail for the same user wins over an older
                // one.
                string line = lines.LastOrDefault(l => l.Contains(text));
                if (line != null) return line;
            }
            Thread.Sleep(50);
        }
        throw new TimeoutException("The web stand-in did not print: " + text);
    }

    /// <summary>The password of the mail the server printed for this user.</summary>
    public string Password(string user)
    {
        string line = Line("password for " + user + " is ");
        // The password is the last space-separated word of the line.
        return line.Substring(line.LastIndexOf(' ') + 1);
    }

    public void Dispose()
    {
        // Points the app back at the closed port before the server stops, so later requests stay
        // on this machine.
        Environment.SetEnvironmentVariable("SCULPT_WEB_BASE", App.Offline);
        // Kill(true) also ends the child processes.
        if (!process.HasExited) process.Kill(true);
        process.WaitForExit();
    }
}

public class OnlineTests
{
    const string Panel = "Canvas/user/loginsigneupPanel/";
    const string Account = "click Canvas/Preferences/PrefsMenu/signuploginBtn";

    static string Text(string path)
    {
        return Commands.Find(path).GetComponent<Text>().text;
    }

    /// <summary>The pop-up notes on screen.</summary>
    static string[] Notes()
    {
        // Notes whose GameObject has been destroyed test as false and are skipped.
        return popMessage.pms.Where(p => p).Select(p => p.GetComponent<popMessageInstance>().message).ToArray();
    }

    static void LogIn(App app, string name, string password, bool stay = false)
    {
        // Tab 1 is the login form; the stay-logged-in toggle is always set, either on or off.
        app.Run("call user.loginOrsignup 1", "type " + Panel + "login/username " + name, "type " + Panel + "login/password " + password,
            "toggle " + Panel + "login/stayLoggedIn " + (stay ? "on" : "off"), "call user.Login on");
    }

    /// <summary>Signs up, then logs in with the mailed password; returns it.</summary>
    static string SignUpAndLogIn(App app, WebSiteProcess site, string name, bool stay = false)
    {
        // Signs up through Preferences with an email made from the name.
        app.Run("call Manager.ShowMenu", "click Canvas/Manager/menu/Preferences", Account, "type " + Panel + "signup/username " + name,
            "type " + Panel + "signup/email " + name + "@example.com", "call user.signup");
        Assert.Equal("You have signed up!", Text("Canvas/Message(Clone)/title"));
        app.Run("click Canvas/Message(Clone)/buttons/yes");
        // The mail is not sent: the server prints the password, and it is read from the console.
        string password = site.Password(name);
        LogIn(app, name, password, stay);
        return password;
    }

    [Fact]
    public void SignUpThenLogInAndStayLoggedInAcrossARestart()
    {
        using WebSiteProcess site = new WebSiteProcess();
        // Not in a using block, because it must be disposed halfway through, before the restart on
        // the same data root.
        App app = new App();
        Assert.Equal("Not Logged In", App.Get<user>().logState.text);
        SignUpAndLogIn(app, site, "bob", true);
        Assert.Contains("You are logged in", Notes());
        Assert.Contains("Your account has been activated.", Notes());
        Assert.Equal("Logged in as: bob", App.Get<user>().logState.text);
        app.Dispose();

        using App again = new App(app.DataRoot);
        Assert.True(App.Get<user>().currentUser.connected);
        // The activation note comes only with the first login.
        Assert.DoesNotContain("Your account has been activated.", Notes());
        Assert.Equal("Logged in as: bob", App.Get<user>().logState.text);
    }

    [Fact]
    public void ChangePasswordThenOnlyTheNewOneLogsIn()
    {
        using WebSiteProcess site = new WebSiteProcess();
        using App app = new App();
        string old = SignUpAndLogIn(app, site, "ann");
        // Logging in without stay-logged-in stores 0.
        Assert.Equal(0, PlayerPrefs.GetInt("stayLoggedIn"));
        const string Fields = "type Canvas/user/editPasswordPanel/";
        app.Run(Account, "call user.editPassword on", Fields + "password_ep " + old, Fields + "newpassword_ep clay2024new", Fields + "repassword_ep clay2024new",
            "call user.saveAccountPassword");
        Assert.Contains("Your password has been succesfully changed.", Notes());

        app.Run("call user.logout");
        // The old password no longer logs in.
        LogIn(app, "ann", old);
        // The comparison ignores case, so "wrong" and "Wrong" both match.
        Assert.Contains(Notes(), n => n.Equals("Username or Password is wrong.", StringComparison.OrdinalIgnoreCase));
        Assert.False(App.Get<user>().currentUser.connected);
        // An unknown name gets no random key: the login stops there instead of going on with an empty key.
        LogIn(app, "nobody", "clay2024new");
        Assert.Contains("Username or Password is Wrong.", Notes());
        LogIn(app, "ann", "clay2024new");
        Assert.Equal("Logged in as: ann", App.Get<user>().logState.text);
    }

    [Fact]
    public void SignUpRefusesABadEmailAndLogInAnEmptyPassword()
    {
        using App app = new App();
        // An email with no "@" is refused.
        app.Run("call user.loginOrsignup 0", "type " + Panel + "signup/username bob", "type " + Panel + "signup/email bob.example.com", "call user.signup");
        Assert.Contains("Please enter a valide email.", Notes());
        // With no password typed, login stops before showing the waiting screen.
        app.Run("call user.loginOrsignup 1", "type " + Panel + "login/username bob", "call user.Login on");
        Assert.Contains("Please enter your Password.", Notes());
        Assert.False(App.Get<user>().waitingscrren.activeSelf);
    }

    [Fact]
    public void UploadARenderListItAndDeleteIt()
    {
        using WebSiteProcess site = new WebSiteProcess();
        using App app = new App();
        SignUpAndLogIn(app, site, "cat");
        // Saves the project as "bust", renders it and uploads the render.
        app.Run("call Save_Load.showSaveProjectMenu on", "type Canvas/Save_Load/SaveProjectMenu/Menu/InputField bust", "call Save_Load.saveNewProject",
            "click Canvas/Cam/renderBtn", "click Canvas/Cam/uploadRenderBtn");
        Assert.Equal("Upload sccess", Text("Canvas/Message(Clone)/title"));

        app.Run("click Canvas/Message(Clone)/buttons/yes", "call RenderImagesManager.showMyUploads");
        const string upload = "Canvas/RenderImagesManager/rendersPanel/list/uploads/upload(Clone)/";
        // The upload's title ends with the project's file path.
        Assert.EndsWith(app.Project("bust"), Text(upload + "Title/Text"));
        Assert.Equal(720, Commands.Find(upload + "frame/image").GetComponent<RawImage>().texture.width);

        app.Run("click " + upload + "Buttons/delete");
        Assert.Equal("Delete a Render", Text("Canvas/Message(Clone)/title"));
        // In this dialog the button named "no" carries out the delete.
        app.Run("click Canvas/Message(Clone)/buttons/no");
        Assert.Contains(Notes(), n => n.EndsWith(app.Project("bust") + "\" has been deleted."));
        Assert.Equal(1, Commands.Find("Canvas/RenderImagesManager/rendersPanel/list/uploads").transform.childCount);
        app.Run("call RenderImagesManager.showMyUploads");
        // Listing again finds nothing and shows the empty note.
        Assert.Contains("You have no uploads.", Notes());

        // Two new uploads listed through a proxy that fails the first image download: the second keeps its own title.
        app.Run("click Canvas/Cam/uploadRenderBtn", "click Canvas/Message(Clone)/buttons/yes", "call Save_Load.showSaveProjectMenu on",
            "type Canvas/Save_Load/SaveProjectMenu/Menu/InputField head", "call Save_Load.saveNewProject", "click Canvas/Cam/uploadRenderBtn",
            "click Canvas/Message(Clone)/buttons/yes");
        string web = Environment.GetEnvironmentVariable("SCULPT_WEB_BASE");
        TcpListener free = new TcpListener(IPAddress.Loopback, 0);
        free.Start();
        string proxyBase = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        HttpListener proxy = new HttpListener();
        proxy.Prefixes.Add(proxyBase + "/");
        proxy.Start();
        int images = 0;
        System.Threading.Tasks.Task.Run(async () =>
        {
            using System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
            while (proxy.IsListening)
            {
                HttpListenerContext c = await proxy.GetContextAsync();
                // Only the first request under /gallery/uploads/ is dropped: images++ == 0 is true
                // once. Every other request is forwarded.
                bool drop = c.Request.RawUrl.StartsWith("/gallery/uploads/") && images++ == 0;
                c.Response.StatusCode = drop ? 404 : 200;
                c.Response.Close(drop ? new byte[0] : await client.GetByteArrayAsync(web + c.Request.RawUrl), false);
            }
        });
        // From here the app's requests go through the proxy.
        Environment.SetEnvironmentVariable("SCULPT_WEB_BASE", proxyBase);
        app.Run("call RenderImagesManager.showMyUploads");
        // Closing the proxy ends its loop.
        proxy.Close();
        // Both uploads get rows even though one image download failed.
        Assert.Equal(2, Commands.Find("Canvas/RenderImagesManager/rendersPanel/list/uploads").transform.childCount);
        Assert.EndsWith(app.Project("head"), Text(upload + "Title/Text"));

        // A connection check that gets no answer in time hides the waiting screen.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        Environment.SetEnvironmentVariable("SCULPT_WEB_BASE", "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port);
        App.Get<RenderImagesManager>().showMyUploads();
        // Runs 200 frames directly, with no sleep between them.
        for (int i = 0; i < 200; i++) EngineHost.Frame();
        Assert.False(App.Get<user>().waitingscrren.activeSelf);
        silent.Stop();
        app.Run("wait 0.1");
    }

    [Fact]
    public void UpdateCheckOffersANewerVersion()
    {
        using WebSiteProcess site = new WebSiteProcess("9.9");
        using App app = new App();
        VersionCheck check = App.Get<VersionCheck>();
        // The server reports 9.9, so the update panel is already open after launch.
        Assert.True(check.updatePanel.activeSelf);
        Assert.Equal("9.9", check.versTextLast.text);
        app.Run("call VersionCheck.notNow");
        Assert.False(check.updatePanel.activeSelf);

        app.Run("call VersionCheck.checkForUpdate");
        Assert.True(check.updatePanel.activeSelf);
        // UpdateApp prints the store page it opens, with the app's id, and closes the panel.
        Assert.Matches(@"OpenURL: https://play\.google\.com/store/apps/details\?id=\S+", app.Run("call VersionCheck.UpdateApp"));
        Assert.False(check.updatePanel.activeSelf);

        // Parts compare as numbers: 1.10 is newer than the app's 1.4.
        site.Dispose();
        using WebSiteProcess tenth = new WebSiteProcess("1.10");
        app.Run("call VersionCheck.checkForUpdate");
        Assert.True(check.updatePanel.activeSelf);
        // Compared part by part as numbers, 1.10 is newer because 10 > 4.
        Assert.Equal("1.10", check.versTextLast.text);
    }

    [Fact]
    public void UpdateCheckWithTheSameVersionAndOffline()
    {
        using WebSiteProcess site = new WebSiteProcess(Application.version);
        using App app = new App();
        VersionCheck check = App.Get<VersionCheck>();
        app.Run("call VersionCheck.checkForUpdate");
        Assert.True(check.noupdatePanel.activeSelf);
        Assert.False(check.updatePanel.activeSelf);
        Assert.Equal(Application.version, check.versTextCurrent2.text);

        // With the server gone, requests go to the closed port and the check fails.
        site.Dispose();
        app.Run("call VersionCheck.hideNoUpdate", "call VersionCheck.checkForUpdate");
        Assert.Equal("Failed to check for updates", Text("Canvas/Message(Clone)/title"));
        // Neither the waiting screen nor the no-update panel is left open.
        Assert.False(check.waitingScreen.activeSelf || check.noupdatePanel.activeSelf);
    }

    [Fact]
    public void CommunityListingFillsPanelsLoadsMoreAtTheBottomAndReloadsOnAPull()
    {
        using WebSiteProcess site = new WebSiteProcess();
        using App app = new App();
        app.Run("call LoadWork.show");
        Transform content = Commands.Find("Canvas/Community/content").transform;
        // Child 0 of the content is not a work row; the first page adds 15 rows.
        Assert.Equal(1 + 15, content.childCount);
        string[] authors = { "clay_fox", "mira_sculpts", "bone_artist", "lumpy_clay" };
        string[] scores = { "42", "2.3k", "12.3k", "0" };
        for (int i = 0; i < 4; i++)
        {
            Transform work = content.GetChild(i + 1);
            Assert.Equal(authors[i], work.GetChild(2).GetComponent<Text>().text);
            Assert.Equal(scores[i], work.GetChild(3).GetChild(0).GetComponent<Text>().text);
            Assert.Equal(8, work.GetChild(0).GetChild(0).GetComponent<RawImage>().texture.width);
        }

        // Swipes up scroll the list (15 rows 400 high in a view 900 high) to its end, even from a render, which
        // does not open; one more past the end loads the next page as the list springs back.
        RectTransform rect = content.GetComponent<RectTransform>();
        // Press, move and release at x 360; an upward swipe goes from a low y to a high one.
        void Swipe(string on, float from, float to) => app.Run($"press Canvas/Community/{on} 360 {from}", $"touch move 360 {to}", $"touch up 360 {to}");
        // Five swipes of 1100 pixels; 5 × 1100 = 5500 is more than the 5100 of scrolling there is.
        for (int i = 0; i < 5; i++) Swipe("content/work(Clone)#2/frame/image", 100, 1200);
        // 15 rows × 400 = 6000 of content minus the 900 view gives the end of the scroll, 5100.
        Assert.Equal(6000 - 900, rect.anchoredPosition.y);
        Assert.False(App.Get<ImageViewer>().gameObject.activeSelf);
        Assert.Equal(1 + 15, content.childCount);
        // One more swipe past the end loads the next page.
        Swipe("content", 100, 1200);
        // The next page adds 4 rows, so the list has 19.
        Assert.Equal(1 + 19, content.childCount);
        Assert.Equal("sculptor_20", content.GetChild(19).GetChild(2).GetComponent<Text>().text);

        // Back at the top, a pull down reloads the first page.
        for (int i = 0; i < 7; i++) Swipe("content", 1200, 100);
        Assert.Equal(0, rect.anchoredPosition.y);
        // A pull at the top reloads the first page, so there are 15 rows again.
        Swipe("content", 1000, 200);
        Assert.Equal(1 + 15, content.childCount);
        Assert.Equal(0, rect.anchoredPosition.y);
    }
}
