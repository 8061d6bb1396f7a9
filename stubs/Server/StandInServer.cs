/*
 * Stand-in for the game's web server and for the BrainPOP service, on 127.0.0.1. It answers who is
 * signed in on the site, logout, stats, and the signed-in user's new game, resume and save; under
 * /brainpop/ it answers the BrainPOP user with that user's save, and a new game. State is kept in
 * memory, and each request is printed.
 *
 *   dotnet run --project stubs/Server -- PORT [--user NAME] [--brainpop NAME]
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public class StandInServer
{
    private readonly HttpListener _listener = new HttpListener();

    /// <summary>The user signed in on the site, or null.</summary>
    public string siteUser;
    /// <summary>Each site user's saved game.</summary>
    public readonly Dictionary<string, string> saves = new Dictionary<string, string>();
    public readonly Dictionary<string, string> stats = new Dictionary<string, string>();
    public bool statsRegistered;
    public string brainpopUser;
    public string brainpopSave;

    public StandInServer(int port)
    {
        _listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static void Main(string[] args)
    {
        StandInServer server = new StandInServer(int.Parse(args[0]));
        for (int i = 1; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--user")
                server.siteUser = args[i + 1];
            else if (args[i] == "--brainpop")
                server.brainpopUser = args[i + 1];
        }
        server.Start();
        Console.WriteLine("Server stand-in on http://127.0.0.1:" + args[0] + "/ (signed in: " + (server.siteUser ?? "nobody") + ")");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        _listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        _listener.Close();
    }

    private void Serve()
    {
        while (_listener.IsListening)
        {
            HttpListenerContext context;
            try
            {
                context = _listener.GetContext();
            }
            catch (Exception)
            {
                return;
            }
            lock (this)
            {
                Handle(context);
            }
        }
    }

    private void Handle(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        Dictionary<string, string> form = new Dictionary<string, string>();
        string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
        foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
        {
            string[] kv = pair.Split('=', 2);
            form[WebUtility.UrlDecode(kv[0])] = kv.Length > 1 ? WebUtility.UrlDecode(kv[1]) : string.Empty;
        }
        string route = request.HttpMethod + " " + request.Url.AbsolutePath;
        Console.WriteLine("[server] " + route + (form.Count > 0 ? " " + string.Join(", ", form.Keys) : string.Empty));

        int status = 200;
        string answer = string.Empty;
        string save;
        switch (route)
        {
            case "GET /user":
                answer = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "loggedIn", siteUser != null }, { "uid", siteUser }, { "name", siteUser },
                    { "hasSave", siteUser != null && saves.ContainsKey(siteUser) }
                });
                break;
            case "POST /logout":
                siteUser = null;
                break;
            case "GET /brainpop/user":
                answer = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "loggedIn", brainpopUser != null }, { "id", brainpopUser },
                    { "hasSave", brainpopUser != null && brainpopSave != null }, { "save", brainpopSave }
                });
                break;
            case "POST /brainpop/new":
                if (brainpopUser == null)
                    status = 401;
                brainpopSave = null;
                break;
            default:
                if (siteUser == null)
                {
                    status = 401;
                    break;
                }
                switch (route)
                {
                    case "POST /stats/register":
                        statsRegistered = true;
                        break;
                    case "POST /stats/set":
                        stats[form["name"]] = form["value"];
                        break;
                    case "POST /game/new":
                        saves.Remove(siteUser);
                        break;
                    case "GET /game":
                        if (saves.TryGetValue(siteUser, out save))
                            answer = save;
                        else
                            status = 404;
                        break;
                    case "POST /game":
                        saves[siteUser] = form["data"];
                        break;
                    default:
                        status = 404;
                        break;
                }
                break;
        }

        byte[] bytes = Encoding.UTF8.GetBytes(answer);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json";
        context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        context.Response.Close();
    }
}
