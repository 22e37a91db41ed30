// Stand-in for the player's input devices: lines typed on standard input (or queued by a test), applied between frames,
// one line of input a frame (as a keyboard or a finger gives them: the characters, then Enter, in frames of their own).
//
//   key W            taps a key (down this frame, up the next); names as Input.GetKey takes them, or KeyCode names
//   key W down       holds a key until `key W up`
//   mouse X Y        moves the mouse to screen position X, Y
//   click Name       clicks the active object of that name (or path A/B, the end of its path; Name#2: the second
//                    of that name): its OnPointerClick handlers, else NGUI's OnClick message (UICamera.Click)
//   type some text   types the characters into the selected input (Input.inputString), as a keyboard does
//   touch Name X Y   puts a finger on the active object Name at X, Y from its centre on the screen, in pixels, or in
//                    the widget's radius with the suffix r (`touch _moveJoystick 0 0.8r`); the UI camera sends it
//                    OnPress(true). A second `touch` on the same Name moves that finger. One finger a Name.
//   lift Name        lifts the finger on Name: OnPress(false), and OnClick if the finger did not move
//   buttons          lists the active objects that take a click
//   labels Name      prints the texts of the active labels in the active object Name (what the screen would show), and
//                    the values of its sliders
//   wait N           applies the lines after it once N more seconds of game time have passed
//   quit             quits (Application.Quit)
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UnityPlayer
{
    public static class Commands
    {
        static readonly ConcurrentQueue<string> Lines = new ConcurrentQueue<string>();
        static volatile bool _ended;
        static float _waitUntil;
        static readonly Dictionary<string, (int Id, GameObject On)> Fingers = new Dictionary<string, (int, GameObject)>();

        public static void Enqueue(string line) => Lines.Enqueue(line);

        // No more lines will come (standard input ended): the program quits once the queued ones are applied.
        public static void End() => _ended = true;

        // Applies the next queued line of input that is due (and the waits, comments and blank lines before it); false
        // when the input asks to quit or has ended.
        public static bool Apply()
        {
            while (Time.unscaledTime >= _waitUntil && Lines.TryDequeue(out var line))
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#")) continue;
                if (!Execute(line)) return false;
                if (!line.StartsWith("wait ")) break;
            }
            return !(_ended && Lines.IsEmpty && Time.unscaledTime >= _waitUntil);
        }

        static bool Execute(string line)
        {
            var space = line.IndexOf(' ');
            var verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
            var rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            try
            {
                switch (verb)
                {
                    case "quit":
                    case "exit":
                        return false;
                    case "key":
                        Key(rest);
                        break;
                    case "mouse":
                        var xy = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray();
                        Input.SetMousePosition(new Vector3(xy[0], xy[1], 0f));
                        break;
                    case "click":
                        Click(rest);
                        break;
                    case "type":
                        if (UIInput.selection == null) Debug.LogWarning("type: no input is selected");
                        else Input.AddInputString(rest);
                        break;
                    case "touch":
                        Touch(rest);
                        break;
                    case "lift":
                        Lift(rest);
                        break;
                    case "buttons":
                        foreach (var go in Clickable()) Debug.Log("button: " + Path(go));
                        break;
                    case "labels":
                        Labels(rest);
                        break;
                    case "wait":
                        _waitUntil = Time.unscaledTime + float.Parse(rest, CultureInfo.InvariantCulture);
                        break;
                    default:
                        Debug.LogWarning("unknown command '" + line + "' (key, mouse, click, type, touch, lift, buttons, labels, wait, quit)");
                        break;
                }
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Debug.LogWarning("can't do '" + line + "': " + e.Message);
            }
            return true;
        }

        static void Key(string args)
        {
            var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var last = parts.Length > 1 ? parts[parts.Length - 1].ToLowerInvariant() : "";
            if (last == "down" || last == "up")
                Input.SetKey(Input.ToKey(string.Join(" ", parts.Take(parts.Length - 1))), last == "down");
            else
                Input.TapKey(Input.ToKey(args));
        }

        static void Click(string name)
        {
            var go = Find("click", name);
            if (go == null) return;
            Debug.Log("click " + Path(go));
            var handlers = go.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().ToArray();
            foreach (var h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
            if (handlers.Length == 0) UICamera.Click(go);
        }

        // A finger on the object's centre, moved by X, Y; its first touch tells the UI camera what lies under it.
        static void Touch(string args)
        {
            var parts = args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3) throw new FormatException("touch Name X Y");
            var go = Find("touch", parts[0]);
            if (go == null) return;
            var camera = UICamera.mainCamera ?? Camera.main;
            var centre = (Vector2)camera.WorldToScreenPoint(go.transform.position);
            var widget = go.GetComponent<UIWidget>();
            Func<string, float> offset = value =>
            {
                if (!value.EndsWith("r")) return float.Parse(value, CultureInfo.InvariantCulture);
                if (widget == null) throw new ArgumentException(parts[0] + " is not a widget: it has no radius");
                var edge = (Vector2)camera.WorldToScreenPoint(go.transform.TransformPoint(new Vector3(widget.width / 2f, 0f, 0f)));
                return float.Parse(value.Substring(0, value.Length - 1), CultureInfo.InvariantCulture) * Vector2.Distance(centre, edge);
            };
            var position = centre + new Vector2(offset(parts[1]), offset(parts[2]));
            if (!Fingers.TryGetValue(parts[0], out var finger) || finger.On != go)
            {
                if (finger.On is object) Input.LiftFinger(finger.Id); // its object has gone with its scene
                int id = 0;
                while (Fingers.Values.Any(f => f.Id == id)) id++;
                Fingers[parts[0]] = finger = (id, go);
                UICamera.SetTouchedObject(id, go);
            }
            Debug.Log("touch " + Path(go) + " at " + position + ", finger " + finger.Id);
            Input.PutFinger(finger.Id, position);
        }

        static void Lift(string name)
        {
            if (!Fingers.TryGetValue(name, out var finger))
            {
                Debug.LogWarning("lift: no finger on '" + name + "'");
                return;
            }
            Fingers.Remove(name);
            Debug.Log("lift " + name + ", finger " + finger.Id);
            Input.LiftFinger(finger.Id);
        }

        static void Labels(string name)
        {
            var go = Find("labels", name);
            if (go == null) return;
            foreach (var label in go.GetComponentsInChildren<TMPro.TextMeshPro>())
                if (!string.IsNullOrEmpty(label.text)) Debug.Log("label: " + Path(label.gameObject) + ": " + label.text);
            foreach (var label in go.GetComponentsInChildren<UILabel>())
                if (!string.IsNullOrEmpty(label.text)) Debug.Log("label: " + Path(label.gameObject) + ": " + label.text);
            foreach (var slider in go.GetComponentsInChildren<UISlider>())
                Debug.Log("slider: " + Path(slider.gameObject) + ": " + slider.value.ToString("0.##", CultureInfo.InvariantCulture));
        }

        // The active object of that name, or whose path ends with it (Parent/Child); Name#N: the N-th of them (from 1).
        static GameObject Find(string verb, string name)
        {
            var nth = name.Contains('#') ? int.Parse(name.Substring(name.LastIndexOf('#') + 1)) : 1;
            name = name.Contains('#') ? name.Substring(0, name.LastIndexOf('#')) : name;
            var named = Objects().Where(o => o.name == name).ToArray();
            var go = (named.Length > 0 ? named : Objects().Where(o => ("/" + Path(o)).EndsWith("/" + name)).ToArray()).Skip(nth - 1).FirstOrDefault();
            if (go == null) Debug.LogWarning(verb + ": no active object named '" + name + "'");
            return go;
        }

        static GameObject[] Objects() => UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToArray();

        static GameObject[] Clickable() => Objects().Where(o => o.GetComponents<MonoBehaviour>().Any(c =>
            c is IPointerClickHandler || c.GetType().GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)).ToArray();

        static string Path(GameObject go)
        {
            var path = go.name;
            for (var t = go.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
            return path;
        }
    }
}
