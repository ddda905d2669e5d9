// The Player's typed commands (a user's touches and keys), one a line; Execute returns what the Player prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Vuforia;

namespace Player
{
    public class PlayerCommands
    {
        public const string Help = "commands: show, click NAME, type NAME TEXT, slide NAME VALUE, hold NAME SECONDS, key KEYCODE, "
            + "tap X Y, drag X1 Y1 X2 Y2 SECONDS, drag NAME DX DY SECONDS, pinch X Y D1 D2 SECONDS, target NAME found|lost, share ok|cancel|fail, app pause|resume, wait SECONDS, scene, quit";

        // What `show` says of an object: each describer gives "[kind] value" or null; a scene part may add its own.
        public static readonly List<Func<GameObject, string>> Describers = new List<Func<GameObject, string>>
        {
            go => go.GetComponent<PageBaseClass>() is PageBaseClass p ? "[Page " + p.GetPageID() + "]" : null,
            go => go.GetComponent<SceneTransitObjScript>() != null ? "[Transition]" : null,
            go => go.GetComponent<Button>() != null ? "[Button]" + Quote(LabelOf(go)) : null,
            go => go.GetComponent<Toggle>() is Toggle t ? "[Toggle]" + Quote(LabelOf(go)) + (t.isOn ? " on" : " off") : null,
            go => go.GetComponent<SliderButton>() is SliderButton s ? "[Slider] " + s.Value.ToString("0.###", CultureInfo.InvariantCulture) : null,
            go => go.GetComponent<InputField>() is InputField f ? "[InputField] \"" + f.text + "\"" : null,
            go => go.GetComponent<Text>() is Text x && !string.IsNullOrEmpty(x.text) && go.GetComponentInParent<Selectable>() == null
                ? "[Text] \"" + x.text + "\"" : null,
        };

        public bool QuitRequested { get; private set; }

        public string Execute(string line)
        {
            string[] w = line.Trim().Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return "";
            }
            string cmd = w[0].ToLowerInvariant();
            switch (cmd)
            {
                case "show":
                    return Show();
                case "scene":
                    int index = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
                    return "scene " + index + " " + (index >= 0 && index < Scenes.Names.Length ? Scenes.Names[index] : "");
                case "quit":
                    QuitRequested = true;
                    return "";
                case "wait":
                    if (w.Length != 2 || !Num(w[1], out float seconds))
                    {
                        return "usage: wait SECONDS";
                    }
                    EngineHost.Run(seconds);
                    return "";
                case "key":
                    if (w.Length != 2 || !Enum.TryParse(w[1], true, out KeyCode key))
                    {
                        return "usage: key KEYCODE (a UnityEngine.KeyCode name, e.g. Escape)";
                    }
                    EngineHost.PressKey(key);
                    EngineHost.Step();
                    return "";
                case "click":
                case "hold":
                case "type":
                case "slide":
                    return Element(cmd, w, line);
                case "tap":
                    float[] tp = Nums(w, 2);
                    if (tp == null)
                    {
                        return "usage: tap X Y";
                    }
                    Gesture(new Vector2(tp[0], tp[1]), new Vector2(tp[0], tp[1]), 0, 0, 0);
                    return "";
                case "drag":
                    if (w.Length == 5 && !Num(w[1], out _))
                    {
                        return Element(cmd, w, line);
                    }
                    float[] dp = Nums(w, 5);
                    if (dp == null)
                    {
                        return "usage: drag X1 Y1 X2 Y2 SECONDS | drag NAME DX DY SECONDS";
                    }
                    Gesture(new Vector2(dp[0], dp[1]), new Vector2(dp[2], dp[3]), 0, 0, dp[4]);
                    return "";
                case "pinch":
                    float[] pp = Nums(w, 5);
                    if (pp == null)
                    {
                        return "usage: pinch X Y D1 D2 SECONDS (two fingers on a line through X,Y, from distance D1 apart to D2)";
                    }
                    Gesture(new Vector2(pp[0], pp[1]), new Vector2(pp[0], pp[1]), pp[2], pp[3], pp[4]);
                    return "";
                case "target":
                    if (w.Length != 3 || (w[2] != "found" && w[2] != "lost"))
                    {
                        return "usage: target NAME found|lost";
                    }
                    bool any = VuforiaHost.SetTargetStatus(w[1], w[2] == "found");
                    EngineHost.Step();
                    return any ? "" : "no active image target \"" + w[1] + "\"";
                case "app":
                    if (w.Length != 2 || (w[1] != "pause" && w[1] != "resume"))
                    {
                        return "usage: app pause|resume";
                    }
                    EngineHost.SetPaused(w[1] == "pause");
                    EngineHost.Step();
                    return "";
                case "share":
                    if (w.Length != 2 || (w[1] != "ok" && w[1] != "cancel" && w[1] != "fail"))
                    {
                        return "usage: share ok|cancel|fail";
                    }
                    bool answered = ShareSDKHost.Answer(w[1]);
                    EngineHost.Step();
                    return answered ? "" : "no share sheet is open";
                default:
                    return "unknown command \"" + w[0] + "\"; " + Help;
            }
        }

        // click, hold, type, slide and drag on the one active object that NAME names.
        string Element(string cmd, string[] w, string line)
        {
            if (w.Length < 2 || (cmd != "click" && w.Length < 3) || (cmd == "click" && w.Length != 2))
            {
                return cmd == "click" ? "usage: click NAME" : cmd == "hold" ? "usage: hold NAME SECONDS"
                    : cmd == "type" ? "usage: type NAME TEXT" : "usage: slide NAME VALUE";
            }
            GameObject go = Find(w[1], out string path, out string error);
            if (go == null)
            {
                return error;
            }
            if (!GroupAllows(go.transform, g => g.alpha > 0))
            {
                return path + " is not visible (a CanvasGroup above it has alpha 0)";
            }
            if (!GroupAllows(go.transform, g => g.blocksRaycasts))
            {
                return path + " takes no touches (a CanvasGroup above it does not block raycasts)";
            }
            Selectable sel = go.GetComponent<Selectable>();
            if (sel != null && !sel.IsInteractable())
            {
                return path + " is disabled";
            }
            switch (cmd)
            {
                case "click":
                    if (!Pointer(go, true, true))
                    {
                        return path + " takes no clicks";
                    }
                    EngineHost.Step();
                    return "";
                case "hold":
                    if (!Num(w[2], out float seconds))
                    {
                        return "usage: hold NAME SECONDS";
                    }
                    if (!Pointer(go, true, false))
                    {
                        return path + " takes no presses";
                    }
                    EngineHost.Run(seconds);
                    Pointer(go, false, true);
                    EngineHost.Step();
                    return "";
                case "type":
                    InputField f = go.GetComponent<InputField>();
                    if (f == null)
                    {
                        return path + " is not an input field";
                    }
                    // the text is the rest of the line after NAME
                    string text = line.TrimStart();
                    text = text.Substring(text.IndexOf(w[1], w[0].Length, StringComparison.Ordinal) + w[1].Length).Trim();
                    f.text = text;  // fires onValueChanged on a change, as in Unity
                    // The whole text comes in one assignment, so onValueChanged fires at most once
                    // rather than once a typed character as with a keyboard in Unity, and
                    // onEndEdit is called directly with the final text instead of on losing focus
                    // or pressing Enter.
                    f.onEndEdit.Invoke(text);
                    EngineHost.Step();
                    return "";
                case "drag":
                    float[] d = Nums(w.Skip(1).ToArray(), 3);
                    if (d == null)
                    {
                        return "usage: drag NAME DX DY SECONDS";
                    }
                    return Drag(go, new Vector2(d[0], d[1]), d[2]) ? "" : path + " takes no drags";
                default:
                    // the app's slider is a SliderButton: its increase and decrease buttons move it a step a press
                    SliderButton s = go.GetComponent<SliderButton>();
                    if (s == null)
                    {
                        return path + " is not a slider";
                    }
                    if (w.Length != 3 || !Num(w[2], out float v))
                    {
                        return "usage: slide NAME VALUE";
                    }
                    float half = 0.5f / Math.Max(1, s.m_UIImages.Length);
                    for (float before = -1; Math.Abs(s.Value - v) > half && s.Value != before; )
                    {
                        before = s.Value;
                        Pointer((s.Value < v ? s.m_IncreaseBtn : s.m_DecreaseBtn).gameObject, true, true);
                        EngineHost.Step();
                    }
                    return path + " at " + s.Value.ToString("0.###", CultureInfo.InvariantCulture);
            }
        }

        // A UI drag on the first object from go upwards that handles drags, as the event system picks it: begin,
        // one drag a frame moving by delta in all over seconds, end; false when none does.
        static bool Drag(GameObject go, Vector2 delta, float seconds)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                IDragHandler[] drags = t.GetComponents<IDragHandler>();
                if (drags.Length == 0)
                {
                    continue;
                }
                // The drag gets no pointer down, pointer up or initialize-potential-drag event and
                // begins with no drag threshold, unlike a real drag through Unity's EventSystem,
                // which sends those to the pressed object and begins the drag only after the
                // pointer has moved far enough; the event here also carries no position, only the
                // per-frame delta.
                PointerEventData e = new PointerEventData(UnityEngine.Object.FindObjectOfType<EventSystem>());
                foreach (IBeginDragHandler h in t.GetComponents<IBeginDragHandler>())
                {
                    h.OnBeginDrag(e);
                }
                int moves = Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime));
                e.delta = delta / moves;
                for (int i = 0; i < moves; i++)
                {
                    foreach (IDragHandler h in drags)
                    {
                        h.OnDrag(e);
                    }
                    EngineHost.Step();
                }
                e.delta = Vector2.zero;
                foreach (IEndDragHandler h in t.GetComponents<IEndDragHandler>())
                {
                    h.OnEndDrag(e);
                }
                EngineHost.Step();
                return true;
            }
            return false;
        }

        // Pointer down and/or up (then click) on the first object from go upwards that handles one, as the
        // event system sends them; false when none does.
        static bool Pointer(GameObject go, bool down, bool up)
        {
            // One object gets down, up and click together: the first from go upwards with any of
            // the three handler kinds. Unity's EventSystem looks up the nearest handler of each
            // kind separately, so a click handler on a parent of an object with only a down
            // handler gets the click in Unity but is never reached here.
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                IPointerDownHandler[] downs = t.GetComponents<IPointerDownHandler>();
                IPointerUpHandler[] ups = t.GetComponents<IPointerUpHandler>();
                IPointerClickHandler[] clicks = t.GetComponents<IPointerClickHandler>();
                if (downs.Length + ups.Length + clicks.Length == 0)
                {
                    continue;
                }
                // The event has a zero position and no raycast result, unlike one the EventSystem
                // sends, which carries where the pointer is and what it hit.
                PointerEventData e = new PointerEventData(UnityEngine.Object.FindObjectOfType<EventSystem>());
                if (down)
                {
                    foreach (IPointerDownHandler h in downs)
                    {
                        h.OnPointerDown(e);
                    }
                }
                if (up)
                {
                    foreach (IPointerUpHandler h in ups)
                    {
                        h.OnPointerUp(e);
                    }
                    foreach (IPointerClickHandler h in clicks)
                    {
                        h.OnPointerClick(e);
                    }
                }
                return true;
            }
            return false;
        }

        // Finger paths on the screen, one frame each FrameTime: begin at a, move to b over seconds, end.
        // Pinch (d1, d2 > 0): two fingers on a horizontal line through a, from d1 apart to d2 apart.
        // One finger also drives the mouse, as Unity's touch-to-mouse simulation does.
        static void Gesture(Vector2 a, Vector2 b, float d1, float d2, float seconds)
        {
            bool pinch = d1 > 0 || d2 > 0;
            int moves = seconds > 0 ? Math.Max(1, (int)Math.Round(seconds / EngineHost.FrameTime)) : 0;
            Vector2[] last = null;
            for (int i = 0; i <= moves + 1; i++)
            {
                float k = moves > 0 ? Math.Min(i, moves) / (float)moves : 0;
                Vector2 c = Vector2.Lerp(a, b, k);
                float half = (d1 + (d2 - d1) * k) / 2;
                Vector2[] pts = pinch ? new[] { c - new Vector2(half, 0), c + new Vector2(half, 0) } : new[] { c };
                TouchPhase phase = i == 0 ? TouchPhase.Began : i > moves ? TouchPhase.Ended : TouchPhase.Moved;
                Touch[] touches = new Touch[pts.Length];
                for (int f = 0; f < pts.Length; f++)
                {
                    touches[f] = new Touch
                    {
                        fingerId = f,
                        position = pts[f],
                        deltaPosition = last == null ? Vector2.zero : pts[f] - last[f],
                        deltaTime = EngineHost.FrameTime,
                        tapCount = 1,
                        phase = phase == TouchPhase.Moved && last != null && pts[f] == last[f] ? TouchPhase.Stationary : phase,
                    };
                }
                EngineHost.SetTouches(touches);
                EngineHost.SetMouse(new Vector3(pts[0].x, pts[0].y, 0), phase != TouchPhase.Ended);
                EngineHost.Step();
                last = pts;
            }
            EngineHost.SetTouches();
            EngineHost.SetMouse(new Vector3(b.x, b.y, 0), false);
            EngineHost.Step();
        }

        // The active UI of the loaded scenes in hierarchy order: objects active in the hierarchy whose
        // CanvasGroups above all have alpha > 0; pages (with their id), Buttons, Toggles, sliders (the app's
        // SliderButton), InputFields and Texts with text (a Text inside a control is its label); no images.
        string Show()
        {
            StringBuilder sb = new StringBuilder();
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                ShowTree(root.transform, root.name, sb);
            }
            return sb.ToString().TrimEnd('\n');
        }

        void ShowTree(Transform t, string path, StringBuilder sb)
        {
            GameObject go = t.gameObject;
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            if (!go.activeSelf || (group != null && group.alpha <= 0))
            {
                return;
            }
            List<string> kinds = Describers.Select(d => d(go)).Where(k => k != null).ToList();
            if (kinds.Count > 0)
            {
                Selectable sel = go.GetComponent<Selectable>();
                sb.Append(path).Append(' ').Append(string.Join(" ", kinds));
                sb.Append(sel != null && !sel.IsInteractable() ? " (disabled)\n" : "\n");
            }
            foreach (Transform child in t)
            {
                ShowTree(child, path + "/" + child.name, sb);
            }
        }

        // The one object active in the hierarchy whose path is NAME or ends with "/NAME".
        static GameObject Find(string name, out string path, out string error)
        {
            List<KeyValuePair<GameObject, string>> all = new List<KeyValuePair<GameObject, string>>();
            foreach (GameObject root in EngineHost.GetRootObjects())
            {
                Collect(root.transform, root.name, all);
            }
            var named = all.Where(p => p.Value == name || p.Value.EndsWith("/" + name, StringComparison.Ordinal)).ToList();
            var active = named.Where(p => p.Key.activeInHierarchy).ToList();
            path = null;
            error = null;
            if (active.Count == 1)
            {
                path = active[0].Value;
                return active[0].Key;
            }
            if (active.Count > 1)
            {
                error = "\"" + name + "\" names " + active.Count + " active objects: " + string.Join(", ", active.Select(p => p.Value));
            }
            else
            {
                error = named.Count > 0 ? named[0].Value + " is not active" : "no object \"" + name + "\"";
            }
            return null;
        }

        static void Collect(Transform t, string path, List<KeyValuePair<GameObject, string>> all)
        {
            all.Add(new KeyValuePair<GameObject, string>(t.gameObject, path));
            foreach (Transform child in t)
            {
                Collect(child, path + "/" + child.name, all);
            }
        }

        // Every CanvasGroup from t up to the root allows it.
        static bool GroupAllows(Transform t, Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && !allows(g))
                {
                    return false;
                }
            }
            return true;
        }

        static string LabelOf(GameObject go)
        {
            Text label = go.GetComponentInChildren<Text>();
            return label != null ? label.text : null;
        }

        static string Quote(string s)
        {
            return string.IsNullOrEmpty(s) ? "" : " \"" + s + "\"";
        }

        static bool Num(string s, out float v)
        {
            return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v);
        }

        static float[] Nums(string[] w, int count)
        {
            if (w.Length != count + 1)
            {
                return null;
            }
            float[] v = new float[count];
            for (int i = 0; i < count; i++)
            {
                if (!Num(w[i + 1], out v[i]))
                {
                    return null;
                }
            }
            return v;
        }
    }
}
