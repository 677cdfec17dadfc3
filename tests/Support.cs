using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Area730.Notifications;
using BrataRen.Six.Util;
using Host;
using MenuSystem;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in, the services and the Entitas pools are process-wide, as in Unity: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>
    /// Starts the host's scenes on a fresh PlayerPrefs file, the way a new install starts the game.
    /// </summary>
    static class Play
    {
        public static string NewPrefsPath()
        {
            return Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N") + ".prefs.json");
        }

        public static Session Game(string prefsPath = null)
        {
            return Session.Game(prefsPath ?? NewPrefsPath());
        }

        /// <summary>Fails with the first exception the scripts threw since the scene started.</summary>
        public static void NoExceptions()
        {
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions.Select(e => e.ToString())));
        }
    }

    /// <summary>Reaches the host's menus; Returning starts a second run of a player who finished the tutorial, after `prepare` in the first.</summary>
    static class SceneAccess
    {
        public static MenuManager Manager { get { return StandIn.Roots.Select(r => r.GetComponent<MenuManager>()).First(m => m != null); } }
        public static MenuType Active { get { return Manager.activeMenu.type; } }
        public static T Menu<T>() where T : Menu { return Manager.GetComponentsInChildren<T>(true)[0]; }
        public static string[] Floating { get { return StandIn.Roots.SelectMany(r => r.GetComponentsInChildren<Text>(false)).Where(t => t.name == "FloatingText").Select(t => t.text).ToArray(); } }

        public static Session Returning(Action prepare = null)
        {
            var path = Play.NewPrefsPath();
            Play.Game(path);
            GameServices.GetDB().SetBool(GameConfig.TUTORIAL_KEY, true, true);
            prepare?.Invoke();
            return Play.Game(path);
        }

        public static void Until(Session s, Func<bool> done, Action each = null)
        {
            for (int i = 0; i < 300 && !done(); i++)
            {
                s.Do("wait 0.1");
                each?.Invoke();
            }
            Assert.True(done());
        }

        /// <summary>Sends the app to the background and brings it back as if more than five minutes had passed.</summary>
        public static void LongAbsence(Session s)
        {
            s.Do("pause");
            GameServices.GetDB().SetString("pause_date_key", Json.Serialize(DateTime.UtcNow.AddSeconds(-301)), true);
            s.Do("resume");
        }

        /// <summary>The scheduled return reminders (id 100 is the daily set's notification).</summary>
        public static int[] Reminders()
        {
            return AndroidNotifications.StandInScheduled.Keys.Where(k => k != 100).OrderBy(k => k).ToArray();
        }

        public static int Stars(Button b)
        {
            Color lit = new Color32(216, 156, 46, 255);
            return b.transform.GetChild(2).GetComponentsInChildren<Image>(true).Count(i => i.color.Equals(lit));
        }

        public static Button Slot(GameObject grid, int i)
        {
            return grid.transform.GetChild(i).GetComponentInChildren<Button>();
        }
    }

    /// <summary>A loopback server that keeps every request body and answers by rule (status 0 leaves it unanswered); GA posts its events and attribution to it while it lives.</summary>
    sealed class Loopback : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Func<string, string, Tuple<int, string>> answer;
        readonly List<Tuple<string, string>> posts = new List<Tuple<string, string>>();
        readonly string events = GA.config.AnalyticsEndpoint, attribution = GA.config.AttributionEndPoint;
        public readonly string Url;

        public Loopback(Func<string, string, Tuple<int, string>> answer = null)
        {
            this.answer = answer;
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            listener.Prefixes.Add(Url + "/");
            listener.Start();
            GA.config.AnalyticsEndpoint = Url + "/ga";
            GA.config.AttributionEndPoint = Url + "/ga/attribution";
            Task.Run(Serve);
        }

        public static Tuple<int, string> Ok(string body) { return Tuple.Create(200, body); }

        async Task Serve()
        {
            while (true)
            {
                HttpListenerContext c;
                try { c = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(c.Request.InputStream).ReadToEnd(), path = c.Request.Url.AbsolutePath;
                lock (posts) { posts.Add(Tuple.Create(path, body)); }
                var a = answer == null || path.StartsWith("/ga") ? Ok("{}") : answer(path, body);
                if (a.Item1 != 0)
                {
                    c.Response.StatusCode = a.Item1;
                    var bytes = Encoding.UTF8.GetBytes(a.Item2);
                    c.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    c.Response.Close();
                }
            }
        }

        public List<JObject> Posted(string path)
        {
            lock (posts) { return posts.Where(p => p.Item1 == path).Select(p => JObject.Parse(p.Item2)).ToList(); }
        }

        /// <summary>The parameters of GA's events of this type, waiting up to 5 s (running no frames: GA posts from its own thread) for at least `atLeast`.</summary>
        public List<JObject> Events(string type, int atLeast = 0)
        {
            var clock = Stopwatch.StartNew();
            List<JObject> found;
            while ((found = Posted("/ga").Where(e => (string)e["event_type"] == type).Select(e => e["parameters"] as JObject ?? new JObject()).ToList()).Count < atLeast
                && clock.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
            return found;
        }

        /// <summary>Runs frames of the given length (0: no game time passes) until the condition holds.</summary>
        public static void Until(Func<bool> done, float frame = 0)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed.TotalSeconds < 10, "gave up waiting");
                StandIn.Frame(frame);
                Thread.Sleep(1);
            }
        }

        public void Dispose()
        {
            GA.config.AnalyticsEndpoint = events;
            GA.config.AttributionEndPoint = attribution;
            listener.Close();
        }
    }
}
