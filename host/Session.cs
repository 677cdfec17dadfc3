// Host: one run of a scene, driven by typed commands; each command runs its frames and returns what was printed.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using MenuSystem;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    public class Session
    {
        const float Step = 1f / 60f;
        // Frames after a click, key or pause: a menu switches a frame after it is asked for, starts the frame
        // after that and lays out its grid one more frame later.
        const int Settle = 4;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static Session current;

        // When set, output is also written to the console as it comes (the program sets it).
        public static bool Echo;

        readonly string scene;
        readonly Dictionary<string, int> seen = new Dictionary<string, int>();
        bool quit;

        public bool Ended { get { return quit; } }

        Session(string scene)
        {
            this.scene = scene;
        }

        public static Session Game(string prefsPath) { return Start("game", prefsPath, Scenes.Game); }
        public static Session Editor(string levelFile) { return Start("editor", null, () => Scenes.Editor(levelFile)); }
        public static Session Generator() { return Start("generator", null, Scenes.Generator); }

        static Session Start(string scene, string prefsPath, Action build)
        {
            if (current != null && !current.quit)
            {
                // The previous run ends as an app would, so that the services start afresh.
                current.Do("quit");
            }
            var s = current = new Session(scene);
            Capture(() =>
            {
                Scenes.SpriteNames.Clear();
                StandIn.Reset();
                StandIn.PrefsPath = prefsPath;
                build();
                // The first frame starts the scene; the root menu appears a frame after MenuManager.Start.
                Frames(3);
            });
            return s;
        }

        public string Do(string command)
        {
            return Capture(() => Run(command.Trim()));
        }

        static string Capture(Action action)
        {
            var old = Console.Out;
            var text = new StringWriter();
            Console.SetOut(new Tee(text, Echo ? old : null));
            try
            {
                action();
            }
            catch (Usage e)
            {
                Console.WriteLine(e.Message + " (type help)");
            }
            catch (Exception e)
            {
                Console.WriteLine("error: " + e);
            }
            finally
            {
                Console.Out.Flush();
                Console.SetOut(old);
            }
            return text.ToString();
        }

        sealed class Tee : TextWriter
        {
            readonly TextWriter a, b;
            public Tee(TextWriter a, TextWriter b) { this.a = a; this.b = b; }
            public override Encoding Encoding { get { return Encoding.UTF8; } }
            public override void Write(char c) { a.Write(c); b?.Write(c); }
            public override void Write(string s) { a.Write(s); b?.Write(s); }
            public override void Flush() { b?.Flush(); }
        }

        static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                StandIn.Frame(Step);
            }
        }

        sealed class Usage : Exception
        {
            public Usage(string message) : base(message) { }
        }

        static float Num(string s)
        {
            float f;
            if (!float.TryParse(s, NumberStyles.Float, Inv, out f))
            {
                throw new Usage("not a number: " + s);
            }
            return f;
        }

        static float[] Nums(string arg, int count)
        {
            var parts = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != count)
            {
                throw new Usage("expected " + count + " numbers: " + arg);
            }
            return parts.Select(Num).ToArray();
        }

        // Exceptions from the game's handlers are logged and play goes on, as in Unity.
        static void Safely(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                StandIn.Report(e);
            }
        }

        static Vector3 ScreenPoint(string arg)
        {
            var xy = Nums(arg, 2);
            return Camera.main.WorldToScreenPoint(new Vector3(xy[0], xy[1], 0));
        }

        void Run(string line)
        {
            int sp = line.IndexOf(' ');
            string cmd = (sp < 0 ? line : line.Substring(0, sp)).ToLowerInvariant();
            string arg = sp < 0 ? "" : line.Substring(sp + 1).Trim();
            switch (cmd)
            {
                case "":
                    return;
                case "click":
                    Click(arg);
                    Frames(Settle);
                    break;
                case "tap":
                    var p = ScreenPoint(arg);
                    StandIn.MouseDown(p);
                    Frames(1);
                    StandIn.MouseUp(p);
                    Frames(2);
                    break;
                case "down":
                    StandIn.MouseDown(ScreenPoint(arg));
                    Frames(2);
                    break;
                case "move":
                    StandIn.MouseMove(ScreenPoint(arg));
                    Frames(2);
                    break;
                case "up":
                    StandIn.MouseUp(ScreenPoint(arg));
                    Frames(2);
                    break;
                case "point":
                    Point(arg);
                    Frames(2);
                    break;
                case "key":
                    KeyCode key;
                    if (!Enum.TryParse(arg, true, out key) || !Enum.IsDefined(typeof(KeyCode), key))
                    {
                        throw new Usage("unknown key: " + arg);
                    }
                    StandIn.PressKey(key);
                    Frames(Settle);
                    break;
                case "scroll":
                    Scroll(arg);
                    Frames(2);
                    break;
                case "wait":
                    Frames((int)Math.Round(Num(arg) * 60));
                    break;
                case "pause":
                    StandIn.Pause();
                    Frames(Settle);
                    break;
                case "resume":
                    StandIn.Resume();
                    Frames(Settle);
                    break;
                case "push":
                    Push(arg);
                    Frames(2);
                    break;
                case "look":
                    Look();
                    break;
                case "quit":
                    if (!quit)
                    {
                        quit = true;
                        StandIn.Quit();
                    }
                    break;
                case "help":
                    Console.WriteLine("commands: click NAME | tap X Y | down/move/up X Y | point NAME [CHILD] | key KEY | scroll NAME Y | wait SECONDS | pause | resume | push VX VY | look | quit");
                    break;
                default:
                    Console.WriteLine("unknown command: " + cmd + " (type help)");
                    break;
            }
        }

        // ---- finding things on screen ----

        static IEnumerable<GameObject> Active(GameObject go)
        {
            if (go == null || !go.activeSelf)
            {
                yield break;
            }
            yield return go;
            foreach (Transform child in go.transform)
            {
                foreach (var g in Active(child.gameObject))
                {
                    yield return g;
                }
            }
        }

        static MenuManager Manager()
        {
            return StandIn.Roots.Select(r => r.GetComponent<MenuManager>()).FirstOrDefault(m => m != null);
        }

        // Active objects, the top menu's first (a popup's CloseButton before anything beneath it).
        static IEnumerable<GameObject> Scene()
        {
            var manager = Manager();
            var top = manager != null && manager.activeMenu != null ? Active(manager.activeMenu.gameObject) : Enumerable.Empty<GameObject>();
            return top.Concat(StandIn.Roots.SelectMany(Active));
        }

        static GameObject Find(string name)
        {
            var all = Scene().ToList();
            var go = all.FirstOrDefault(g => g.name == name) ?? all.FirstOrDefault(g => string.Equals(g.name, name, StringComparison.OrdinalIgnoreCase));
            if (go == null)
            {
                Console.WriteLine("nothing active is named " + name);
            }
            return go;
        }

        static void Click(string name)
        {
            var go = Find(name);
            if (go == null)
            {
                return;
            }
            var b = go.GetComponent<Button>() ?? go.GetComponentInChildren<Button>();
            if (b == null)
            {
                Console.WriteLine(name + " is not a button");
            }
            else if (!b.interactable)
            {
                Console.WriteLine(name + " is not interactable");
            }
            else
            {
                Safely(b.onClick.Invoke);
            }
        }

        static void Point(string arg)
        {
            int sp = arg.LastIndexOf(' '), child;
            string name = arg;
            if (sp < 0 || !int.TryParse(arg.Substring(sp + 1), out child))
            {
                child = -1;
            }
            else
            {
                name = arg.Substring(0, sp);
            }
            var go = Find(name);
            if (go == null)
            {
                return;
            }
            if (child >= 0)
            {
                if (child >= go.transform.childCount)
                {
                    Console.WriteLine(name + " has " + go.transform.childCount + " children");
                    return;
                }
                go = go.transform.GetChild(child).gameObject;
            }
            var handlers = go.GetComponentsInChildren<MonoBehaviour>(false).Where(h => h.gameObject == go).OfType<IPointerDownHandler>().ToList();
            if (handlers.Count == 0)
            {
                Console.WriteLine(go.name + " takes no pointer press");
            }
            foreach (var h in handlers)
            {
                Safely(() => h.OnPointerDown(new PointerEventData(null)));
            }
        }

        static void Scroll(string arg)
        {
            int sp = arg.LastIndexOf(' ');
            if (sp < 0)
            {
                throw new Usage("scroll NAME Y");
            }
            var go = Find(arg.Substring(0, sp));
            if (go == null)
            {
                return;
            }
            var sr = go.GetComponent<ScrollRect>() ?? go.GetComponentInParent<ScrollRect>() ?? go.GetComponentInChildren<ScrollRect>();
            if (sr == null)
            {
                Console.WriteLine(go.name + " does not scroll");
                return;
            }
            sr.normalizedPosition = new Vector2(0, Num(arg.Substring(sp + 1)));
        }

        static void Push(string arg)
        {
            var xy = Nums(arg, 2);
            var target = Pools.core.targetEntity;
            if (target == null || !target.hasView)
            {
                Console.WriteLine("no target");
                return;
            }
            target.view.gameObject.GetComponent<Rigidbody2D>().velocity = new Vector2(xy[0], xy[1]);
        }

        // ---- look ----

        static string F(float v) { return Math.Round(v, 2).ToString("0.##", Inv); }
        static string V(Vector3 v) { return "(" + F(v.x) + ", " + F(v.y) + ")"; }

        static string Hex(Color c)
        {
            Func<float, int> b = f => (int)Math.Round(Math.Max(0, Math.Min(1, f)) * 255);
            return "#" + b(c.r).ToString("X2") + b(c.g).ToString("X2") + b(c.b).ToString("X2");
        }

        static bool Near(Color c, byte r, byte g, byte b)
        {
            return Math.Abs(c.r * 255 - r) < 1 && Math.Abs(c.g * 255 - g) < 1 && Math.Abs(c.b * 255 - b) < 1;
        }

        static string Quote(string s)
        {
            s = s ?? "";
            int nl = s.IndexOf('\n');
            if (nl >= 0)
            {
                s = s.Substring(0, nl) + " ...";
            }
            return "\"" + (s.Length > 60 ? s.Substring(0, 57) + "..." : s) + "\"";
        }

        static string SpriteName(Sprite s)
        {
            string n;
            return s != null && Scenes.SpriteNames.TryGetValue(s, out n) ? n : null;
        }

        void Look()
        {
            var o = new StringBuilder();
            if (scene == "game")
            {
                LookMenu(o);
                LookBoard(o);
            }
            else if (scene == "editor")
            {
                LookEditor(o);
            }
            else
            {
                LookGenerator(o);
            }
            var cam = Camera.main;
            if (cam != null)
            {
                var grey = cam.GetComponent<UnityStandardAssets.ImageEffects.Grayscale>();
                o.Append("camera " + V(cam.transform.position) + " size " + F(cam.orthographicSize));
                o.AppendLine(grey != null ? " grey " + F(grey.effectAmount) + (grey.StandInBlack ? " black" : "") : "");
            }
            o.AppendLine("time x" + F(Time.timeScale) + " at " + F(Time.time) + " s");
            LookRecords(o);
            Console.Write(o.ToString());
        }

        static void LookMenu(StringBuilder o)
        {
            var manager = Manager();
            if (manager == null || manager.activeMenu == null)
            {
                return;
            }
            var menu = manager.activeMenu;
            o.Append("menu " + menu.type + " (" + menu.name + ")");
            for (var under = menu; under.isOverlay && under.presentingMenu != null; under = under.presentingMenu)
            {
                o.Append(" over " + under.presentingMenu.type);
            }
            var anim = menu.GetComponent<Animator>();
            o.AppendLine((menu.gameObject.activeInHierarchy ? "" : " (appearing)") + (anim != null && anim.StandInState != null ? " animation " + anim.StandInState : ""));
            var texts = menu.gameObject.GetComponentsInChildren<Text>(false).Where(t => t.gameObject.GetComponentInParent<Button>() == null && !string.IsNullOrEmpty(t.text));
            o.AppendLine("  texts: " + string.Join(", ", texts.Select(t => t.name + " " + Quote(t.text))));
            var buttons = menu.gameObject.GetComponentsInChildren<Button>(false);
            o.AppendLine("  buttons: " + string.Join(", ", buttons.Select(b => ButtonInfo(b, buttons))));
            var icons = menu.gameObject.GetComponentsInChildren<Image>(false).Where(i => i.gameObject.GetComponentInParent<Button>() == null && i.sprite != null);
            var shown = string.Join(", ", icons.Select(i => i.name + " [" + (SpriteName(i.sprite) ?? i.sprite.texture.width + "x" + i.sprite.texture.height)
                + (Near(i.color, 226, 168, 21) ? " lit" : "") + "]"));
            if (shown.Length > 0)
            {
                o.AppendLine("  images: " + shown);
            }
            if (LoadingCircle.isVisible)
            {
                o.AppendLine("  loading circle shown");
            }
            var floating = StandIn.Roots.SelectMany(Active).Where(g => g.name == "FloatingTextController").SelectMany(g => g.GetComponentsInChildren<Text>(false)).ToList();
            if (floating.Count > 0)
            {
                o.AppendLine("  floating: " + string.Join(", ", floating.Select(t => Quote(t.text) + " at " + V(t.transform.position))));
            }
        }

        static string ButtonInfo(Button b, Button[] all)
        {
            var go = b.gameObject;
            // Pooled grid buttons share a name; their slot ("Button Component N") is what click takes.
            string name = all.Count(x => x.name == b.name) > 1 && go.transform.parent != null ? go.transform.parent.name : b.name;
            var parts = new List<string>();
            parts.AddRange(go.GetComponentsInChildren<Text>(false).Where(t => !string.IsNullOrEmpty(t.text)).Select(t => Quote(t.text)));
            parts.AddRange(go.GetComponentsInChildren<Image>(false).Select(i => SpriteName(i.sprite)).Where(n => n != null && n != "level" && n != "star" && n != "lock"));
            var stars = go.GetComponentInChildren<StarController>();
            if (stars != null)
            {
                var images = (Image[])Scenes.Get(stars, "StarImages");
                parts.Add("stars " + images.Count(i => Near(i.color, 216, 156, 46)));
            }
            if (go.transform.childCount > 1 && go.transform.GetChild(1).name == "Lock" && go.transform.GetChild(1).gameObject.activeSelf)
            {
                parts.Add("locked");
            }
            var image = go.GetComponent<Image>();
            if (image != null && Near(image.color, 61, 215, 46))
            {
                parts.Add("selected");
            }
            if (!b.interactable)
            {
                parts.Add("off");
            }
            return name + (parts.Count > 0 ? " [" + string.Join(" ", parts) + "]" : "");
        }

        static void LookBoard(StringBuilder o)
        {
            var ui = Pools.ui;
            o.AppendLine("score " + (ui.hasScore ? ui.score.value : 0) + ", high score " + (ui.hasHighScore ? ui.highScore.value : 0) + ", stars " + (ui.hasStar ? ui.star.value : 0));
            var main = Main.GetInstance();
            var game = main != null ? (GameObject)Scenes.Get(main, "gameMode") : null;
            if (game == null)
            {
                return;
            }
            var lines = new List<KeyValuePair<float, string>>();
            int count = 0;
            foreach (Transform t in game.transform)
            {
                if (!t.gameObject.activeSelf)
                {
                    continue;
                }
                var pos = t.position;
                var piece = t.GetComponent<Piece>();
                var pooled = t.GetComponent<PooledObject>();
                string line;
                if (piece != null && piece.PieceType == PieceType.OBJECTIVE)
                {
                    var body = t.GetComponent<Rigidbody2D>();
                    line = "target " + V(pos) + " velocity " + V(body.velocity) + (body.isKinematic ? " held" : "")
                        + " " + SpriteName(t.GetComponent<SpriteRenderer>().sprite);
                }
                else if (piece != null)
                {
                    count++;
                    var link = t.gameObject.GetEntityLink();
                    bool tappable = link != null && link.entity != null && link.entity.isClickable;
                    line = "piece" + piece.PieceId + " " + V(pos) + " size " + V(t.localScale) + " rot " + F(t.localEulerAngles.z)
                        + " " + Hex(t.GetComponent<SpriteRenderer>().color) + (tappable ? "" : " locked")
                        + (t.GetComponent<Rigidbody2D>().isKinematic ? "" : " falling");
                }
                else if (pooled != null && (pooled.objectKey == "ruler" || pooled.objectKey == "challengeRuler"))
                {
                    line = pooled.objectKey + " " + Quote(t.GetChild(0).GetComponent<TextMesh>().text) + " " + V(pos)
                        + (t.GetChild(1).gameObject.activeSelf ? " star" : "");
                }
                else
                {
                    line = (pooled != null ? pooled.objectKey : t.name) + " " + V(pos);
                }
                lines.Add(new KeyValuePair<float, string>(piece != null && piece.PieceType == PieceType.OBJECTIVE ? float.MaxValue : pos.y, line));
            }
            o.AppendLine("board " + game.name + ": " + count + " pieces");
            foreach (var l in lines.OrderByDescending(l => l.Key))
            {
                o.AppendLine("  " + l.Value);
            }
        }

        static void LookEditor(StringBuilder o)
        {
            var editor = LevelEditor.Instance();
            if (editor == null)
            {
                return;
            }
            var selected = (Piece)Scenes.Get(editor, "piece");
            o.AppendLine("level editor: gravity " + (editor.isGravity ? "on" : "off") + ", file " + editor.levelFilePath);
            foreach (var p in (List<Piece>)Scenes.Get(editor, "pieces"))
            {
                var t = p.transform;
                o.AppendLine("  " + (p.PieceType == PieceType.OBJECTIVE ? "target" : "piece" + p.PieceId) + " " + V(t.position) + " size " + V(t.localScale)
                    + " rot " + F(t.localEulerAngles.z) + (p == selected ? " selected" : ""));
            }
            foreach (var panel in new[] { "PiecePanel", "ObjectivePanel" })
            {
                var go = StandIn.Roots.SelectMany(Active).FirstOrDefault(g => g.name == panel);
                if (go != null)
                {
                    o.AppendLine("  " + panel + ": " + go.transform.childCount + " buttons (point " + panel + " 0.." + (go.transform.childCount - 1) + ")");
                }
            }
        }

        static void LookGenerator(StringBuilder o)
        {
            var gen = StandIn.Roots.Select(r => r.GetComponent<GenerateChallenge>()).FirstOrDefault(g => g != null);
            var data = gen == null ? null : (ChallengeGenerator)Scenes.Get(gen, "challenges");
            if (data == null || data.challengeData == null)
            {
                o.AppendLine("no challenges loaded");
                return;
            }
            var list = data.challengeData;
            o.AppendLine(list.Count + " challenges in memory; the last three (level, m = mirror mode):");
            foreach (var c in list.Skip(Math.Max(0, list.Count - 3)))
            {
                o.AppendLine("  id " + c.id + ": " + string.Join(" ", c.challengePatternData.Select(p => p.challenge + (p.challengePattern != 0 ? "m" + p.challengePattern : ""))));
            }
        }

        // What the outside services' stand-ins kept; "+" lists what is new since the last look.
        void LookRecords(StringBuilder o)
        {
            o.AppendLine("sounds: " + Fresh("sounds", DarkTonic.MasterAudio.MasterAudio.StandInPlayed));
            o.AppendLine("ads shown: " + Fresh("ads", MoPub.StandInShown));
            o.AppendLine("notifications: " + string.Join(", ", Area730.Notifications.AndroidNotifications.StandInScheduled.Values
                .Select(n => n.id + " " + Quote(n.title) + " in " + n.delay.TotalHours.ToString("0.#", Inv) + " h")));
            o.AppendLine("shared images: " + NativeShare.StandInShared.Count + ", purchases: " + Fresh("purchases", Prime31.GoogleIAB.StandInPurchases));
            o.AppendLine("adjust events: " + Fresh("adjust", com.adjust.sdk.Adjust.StandInEvents.Select(e => e.eventToken).ToList()));
            var games = GooglePlayGames.PlayGamesPlatform.StandInScores.Select(p => p.Key + "=" + p.Value)
                .Concat(GooglePlayGames.PlayGamesPlatform.StandInAchievements.Select(p => p.Key + "=" + p.Value.ToString("0.#", Inv)));
            o.AppendLine("android calls: " + Fresh("android", AndroidJavaObject.StandInCalls));
            o.AppendLine("game service: signed in " + (Social.localUser != null && Social.localUser.authenticated ? "yes" : "no") + string.Concat(games.Select(g => ", " + g)));
        }

        string Fresh(string key, IList list)
        {
            int before;
            seen.TryGetValue(key, out before);
            if (before > list.Count)
            {
                before = 0;
            }
            seen[key] = list.Count;
            var news = list.Cast<object>().Skip(before).Select(x => x.ToString()).ToList();
            return list.Count + (news.Count > 0 ? " (+" + string.Join(", ", news) + ")" : "");
        }
    }
}
