// Stand-in for the game's score server; not the original. It listens on loopback only, keeps the
// best score sent for each device (with its name and night) while it runs, and answers the game's
// three requests under /yazd_pc_hs/ in the formats the game parses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Threading;

public class ScoreServer
{
    class Entry
    {
        public string Device, Name;
        public int Score, Night;
    }

    // Best first; an equal score ranks below the one sent earlier.
    readonly List<Entry> entries = new List<Entry>();
    readonly HttpListener listener = new HttpListener();

    public ScoreServer(int port)
    {
        listener.Prefixes.Add("http://127.0.0.1:" + port.ToString(CultureInfo.InvariantCulture) + "/");
    }

    static void Main(string[] args)
    {
        int port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 8787;
        new ScoreServer(port).Start();
        Console.WriteLine("Score server stand-in on http://127.0.0.1:" + port + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true }.Start();
    }

    public void Stop()
    {
        listener.Close();
    }

    // One request at a time, so the list needs no lock.
    void Serve()
    {
        while (true)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (Exception) { return; }
            try { Answer(context); }
            catch (Exception) { context.Response.StatusCode = 400; }
            context.Response.Close();
        }
    }

    void Answer(HttpListenerContext context)
    {
        string path = context.Request.Url.AbsolutePath;
        var query = context.Request.QueryString;
        string device = query["device"];
        string reply;
        if (path == "/yazd_pc_hs/add_gamer_878.php5")
            reply = "";
        else if (path == "/yazd_pc_hs/set_gamer_score_878.php5")
        {
            Submit(device, query["name"], int.Parse(query["score"], CultureInfo.InvariantCulture), int.Parse(query["night"], CultureInfo.InvariantCulture));
            reply = RankLine(device);
        }
        else if (path == "/yazd_pc_hs/request_top10_878.php5")
        {
            StringBuilder top = new StringBuilder(RankLine(device));
            for (int i = 0; i < entries.Count && i < 10; i++)
                top.AppendFormat(CultureInfo.InvariantCulture, "\n{0} {1} {2} {3}", i + 1, entries[i].Score, entries[i].Night, entries[i].Name);
            reply = top.ToString();
        }
        else
        {
            context.Response.StatusCode = 404;
            return;
        }
        byte[] body = Encoding.UTF8.GetBytes(reply);
        context.Response.ContentType = "text/plain; charset=utf-8";
        context.Response.OutputStream.Write(body, 0, body.Length);
    }

    void Submit(string device, string name, int score, int night)
    {
        int old = entries.FindIndex(e => e.Device == device);
        if (old >= 0)
        {
            if (entries[old].Score >= score)
                return;
            entries.RemoveAt(old);
        }
        int at = entries.FindIndex(e => e.Score < score);
        entries.Insert(at < 0 ? entries.Count : at, new Entry { Device = device, Name = name, Score = score, Night = night });
    }

    // "7327 <rank> <count> ": a device with no score ranks after everyone.
    string RankLine(string device)
    {
        int index = entries.FindIndex(e => e.Device == device);
        int rank = index < 0 ? entries.Count + 1 : index + 1;
        return string.Format(CultureInfo.InvariantCulture, "7327 {0} {1} ", rank, entries.Count);
    }
}
