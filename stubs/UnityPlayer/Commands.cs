// Stand-in for the player's input devices: lines typed on standard input (or queued by a test), applied between frames.
//
//   key W            taps a key (down this frame, up the next); names as Input.GetKey takes them, or KeyCode names
//   key W down       holds a key until `key W up`
//   mouse X Y        moves the mouse to screen position X, Y
//   click Name       clicks the active object of that name (or path A/B): its OnPointerClick handlers, else NGUI's
//                    OnClick message (UICamera.Click)
//   buttons          lists the active objects that take a click
//   wait N           applies the lines after it once N more seconds of game time have passed
//   quit             quits (Application.Quit)
using System;
using System.Collections.Concurrent;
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

        public static void Enqueue(string line) => Lines.Enqueue(line);

        // No more lines will come (standard input ended): the program quits once the queued ones are applied.
        public static void End() => _ended = true;

        // Applies the queued lines that are due; false when the input asks to quit or has ended.
        public static bool Apply()
        {
            while (Time.unscaledTime >= _waitUntil && Lines.TryDequeue(out var line))
                if (!Execute(line.Trim())) return false;
            return !(_ended && Lines.IsEmpty && Time.unscaledTime >= _waitUntil);
        }

        static bool Execute(string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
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
                    case "buttons":
                        foreach (var go in Clickable()) Debug.Log("button: " + Path(go));
                        break;
                    case "wait":
                        _waitUntil = Time.unscaledTime + float.Parse(rest, CultureInfo.InvariantCulture);
                        break;
                    default:
                        Debug.LogWarning("unknown command '" + line + "' (key, mouse, click, buttons, wait, quit)");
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
            var go = Objects().FirstOrDefault(o => o.name == name) ?? GameObject.Find(name);
            if (go == null)
            {
                Debug.LogWarning("click: no active object named '" + name + "'");
                return;
            }
            Debug.Log("click " + Path(go));
            var handlers = go.GetComponents<MonoBehaviour>().OfType<IPointerClickHandler>().ToArray();
            foreach (var h in handlers) h.OnPointerClick(new PointerEventData(EventSystem.current));
            if (handlers.Length == 0) UICamera.Click(go);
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
