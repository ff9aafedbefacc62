// Stand-in for the Scoreoid scores server: a small HTTP server on 127.0.0.1 that keeps its scores and
// notifications in memory and answers the calls that the game makes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Scoreoid;

public record Score(string username, string first_name, int score, string difficulty, string created);
public record Notification(string title, string content);
public record Data(List<Score> scores, List<Notification> notifications);

public class Server {
    readonly HttpListener listener = new();
    readonly List<Score> scores;
    readonly List<Notification> notifications;

    /// <summary>dotnet run --project stubs/Scoreoid -- PORT [DATA.json]</summary>
    public static void Main(string[] args) {
        new Server(args.Length > 1 ? File.ReadAllText(args[1]) : null).Start(int.Parse(args[0]));
        Console.WriteLine("Scoreoid stand-in on http://127.0.0.1:" + args[0] + "/");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>data: JSON text {"scores":[{username, first_name, score, difficulty, created}], "notifications":[{title, content}]}.</summary>
    public Server(string data = null) {
        var d = data == null ? null : JsonSerializer.Deserialize<Data>(data);
        scores = d?.scores ?? new();
        notifications = d?.notifications ?? new();
    }

    public void Start(int port) {
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        Task.Run(Serve);
    }

    public void Stop() => listener.Close();

    async Task Serve() {
        while (listener.IsListening) {
            HttpListenerContext c;
            try { c = await listener.GetContextAsync(); } catch (Exception) { return; }
            int status = 200;
            object answer;
            var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
            lock (scores) {
                try { answer = Answer(c.Request.Url.AbsolutePath, form, ref status); }
                catch (Exception e) { status = 400; answer = new { error = e.Message }; }
            }
            var body = Encoding.UTF8.GetBytes(JsonSerializer.Serialize(answer));
            c.Response.StatusCode = status;
            c.Response.ContentType = "application/json";
            c.Response.OutputStream.Write(body);
            c.Response.Close();
        }
    }

    object Answer(string path, System.Collections.Specialized.NameValueCollection form, ref int status) {
        switch (path) {
            case "/api/getScores":
                // order_by "score, date": by score, then by the date it was created, both in "order".
                var rows = scores.Where(s => s.difficulty == form["difficulty"]);
                rows = form["order"] == "desc"
                    ? rows.OrderByDescending(s => s.score).ThenByDescending(s => s.created)
                    : rows.OrderBy(s => s.score).ThenBy(s => s.created);
                if (int.TryParse(form["limit"], out var limit)) rows = rows.Take(limit);
                return rows.Select(s => new {
                    Player = new { s.username, s.first_name },
                    Score = new { score = s.score.ToString(), s.difficulty, s.created },
                }).ToList();
            case "/v1/createScore":
                scores.Add(new Score(form["username"], form["username"], int.Parse(form["score"]), form["difficulty"],
                    DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss.fff")));
                return new { success = "The score has been saved" };
            case "/v1/deletePlayer":
                if (scores.RemoveAll(s => s.username == form["username"]) > 0) return new { success = "The player has been deleted" };
                status = 404;
                return new { error = "Player not found" };
            case "/v1/getNotification":
                return new { notifications = new { notification = notifications.Select(n => new { GameNotification = n }) } };
            default:
                status = 404;
                return new { error = "Unknown call" };
        }
    }
}
