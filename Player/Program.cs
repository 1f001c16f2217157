/*
 * The start: does Unity's part. It builds the scene (Scene.cs), runs the frame loop and reads
 * commands on standard input, one a line ('#' starts a comment): look, tap, hold, release, key,
 * drag, type, wait, prefs, quit. --data DIR sets the save folder (default ./save); --seed N
 * makes the game's random draws repeat from one run to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Drives the game from text commands. Main starts the scene and passes each cleaned input line to
/// Run. Run uses Find to turn slash paths into objects. Tap and Drag call the UI handlers directly
/// and then advance frames, so the game sees their effects.
/// </summary>
public static class Program
{
    /// <summary>
    /// The loop returns 0 when it reaches the end of input or a quit command. A command that throws
    /// does not stop the loop.
    /// </summary>
    public static int Main(string[] args)
    {
        string data = "save";
        // Every index is tested as a flag, value tokens included. Because of the bound i + 1 <
        // Length, a flag in the last position with no value after it is ignored.
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--data")
            {
                data = args[i + 1];
            }
            if (args[i] == "--seed")
            {
                // Seeding happens before Scene.Start, so random draws made while the scene and its
                // load hooks are built follow the seed too. A non-numeric seed makes int.Parse
                // throw before the scene exists.
                UnityEngine.Random.InitState(int.Parse(args[i + 1]));
            }
        }
        // The scene has to exist before the first command, because every command looks objects up
        // in it.
        Scene.Start(data);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            // Everything from the first '#' onward is dropped, then the rest is trimmed. For
            // example, "tap Canvas/Ok  # close" becomes "tap Canvas/Ok". A '#' therefore cannot be
            // part of a typed text.
            int hash = line.IndexOf('#');
            line = (hash >= 0 ? line.Substring(0, hash) : line).Trim();
            if (line.Length == 0)
            {
                continue;
            }
            // Each command is echoed with "> " before its output, quit included, so a transcript
            // shows which command printed what.
            Console.WriteLine("> " + line);
            if (line == "quit")
            {
                break;
            }
            try
            {
                Run(line);
            }
            catch (Exception e)
            {
                // Printing only the message keeps the output short. Setting PLAYER_TRACE to any
                // value adds the full exception text with its stack trace.
                Console.WriteLine("error: " + e.Message + (Environment.GetEnvironmentVariable("PLAYER_TRACE") != null ? "\n" + e : ""));
            }
        }
        // This is reached both on quit and at the end of input.
        Engine.Quit();
        return 0;
    }

    /// <summary>Runs one command line.</summary>
    public static void Run(string line)
    {
        // Splitting with a count of 2 keeps the command word apart from the whole remainder. "type
        // Canvas/Name Big Red" gives "type" and "Canvas/Name Big Red".
        string[] parts = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        string rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (parts[0])
        {
            case "look":
                Look(Find("Canvas").transform, 0);
                break;
            case "tap":
                Tap(Find(rest));
                break;
            case "hold":
            case "release":
                // Only the button state changes, plus one frame. No handlers are called, so this
                // serves game code that polls Input.
                Input.SetMouseButton(0, parts[0] == "hold");
                Engine.Frame();
                break;
            case "key":
                // Case is ignored, so "key escape" gives KeyCode.Escape. The key is held for one
                // frame and released on the next.
                KeyCode key = (KeyCode)Enum.Parse(typeof(KeyCode), rest, true);
                Input.SetKey(key, true);
                Engine.Frame();
                Input.SetKey(key, false);
                Engine.Frame();
                break;
            case "drag":
                string[] paths = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                // Fewer than two paths throws, and Main reports that as an error.
                Drag(Find(paths[0]), Find(paths[1]));
                break;
            case "type":
                // The first word is the field's path and the remainder, spaces included, is the
                // text. "type X" with nothing after it empties the field.
                string[] typed = rest.Split(' ', 2);
                InputField field = Find(typed[0]).GetComponent<InputField>();
                field.text = typed.Length > 1 ? typed[1] : "";
                // Setting text alone does not raise onEndEdit, so it is invoked here as if editing
                // had finished.
                field.onEndEdit.Invoke(field.text);
                Engine.Frame();
                break;
            case "wait":
                // The invariant culture means "0.5" parses the same whatever the machine's locale
                // is.
                Engine.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture));
                break;
            case "prefs":
                foreach (KeyValuePair<string, object> pair in PlayerPrefs.All)
                {
                    Console.WriteLine(pair.Key + " = " + pair.Value);
                }
                break;
            default:
                throw new ArgumentException("unknown command " + parts[0]);
        }
    }

    /// <summary>The active object at a path of names from a scene root.</summary>
    public static GameObject Find(string path)
    {
        // The first name must match an active scene root. Each further name steps down one child
        // level.
        string[] names = path.Split('/');
        foreach (GameObject root in Engine.SceneRoots)
        {
            if (root.name != names[0] || !root.activeSelf)
            {
                continue;
            }
            Transform t = root.transform;
            for (int i = 1; i < names.Length && t != null; i++)
            {
                // "Name[k]" is the k-th child of that name (from 0), for lists of equal items.
                string name = names[i];
                // "Slot[2]" gives k = 2 and the name "Slot". Because open must be greater than 0,
                // a name that starts with '[' is taken literally.
                int k = -1, seen = 0, open = name.LastIndexOf('[');
                if (open > 0 && name.EndsWith("]"))
                {
                    k = int.Parse(name.Substring(open + 1, name.Length - open - 2));
                    name = name.Substring(0, open);
                }
                Transform next = null;
                foreach (Transform child in t)
                {
                    // Without an index, the first match is taken and then replaced by each later
                    // active match. The result is the last active child of that name, or the first
                    // one if none is active. With an index, seen counts only the children with
                    // that name, active or not, so "Slot[1]" is the second of them.
                    if (child.name == name && (k < 0 ? next == null || child.gameObject.activeSelf : seen++ == k))
                    {
                        next = child;
                    }
                }
                t = next;
            }
            // If the path breaks off under one root, the search goes on with any other root of the
            // same name.
            if (t != null)
            {
                return t.gameObject;
            }
        }
        throw new ArgumentException("no object at " + path);
    }

    /// <summary>
    /// An inactive object or a CanvasGroup with alpha 0 hides its whole subtree, because the
    /// recursion stops there. Each level indents two spaces, and newlines in text are flattened so
    /// each object stays on one line.
    /// </summary>
    static void Look(Transform t, int depth)
    {
        CanvasGroup group = t.GetComponent<CanvasGroup>();
        if (!t.gameObject.activeSelf || (group != null && group.alpha <= 0f))
        {
            return;
        }
        string line = new string(' ', depth * 2) + t.name;
        Text text = t.GetComponent<Text>();
        if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
        {
            line += "  \"" + text.text.Replace("\n", " ") + "\"";
        }
        InputField input = t.GetComponent<InputField>();
        if (input != null)
        {
            line += "  [input \"" + input.text + "\"]";
        }
        Toggle toggle = t.GetComponent<Toggle>();
        if (toggle != null)
        {
            line += toggle.isOn ? "  [on]" : "  [off]";
        }
        Button button = t.GetComponent<Button>();
        if (button != null)
        {
            line += button.interactable ? "  [button]" : "  [button, off]";
        }
        Console.WriteLine(line);
        foreach (Transform child in t)
        {
            Look(child, depth + 1);
        }
    }

    /// <summary>A tap: pointer down, up and click handlers, then the Button or Toggle.</summary>
    public static void Tap(GameObject go)
    {
        CanvasGroup group = go.GetComponent<CanvasGroup>();
        // An object whose group blocks raycasts is refused. This matches
        // GameController.DelayActive, so objects that are still delayed cannot be tapped.
        if (!go.activeInHierarchy || (group != null && !group.blocksRaycasts))
        {
            throw new ArgumentException(go.name + " is not active");
        }
        PointerEventData e = Pointer(go);
        // The mouse position is moved too, so game code that reads Input sees the pointer on the
        // object.
        Input.SetMousePosition(go.transform.position);
        // All handlers of a kind run before the next kind, in the order down, up, click. They
        // share one event object.
        foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        foreach (IPointerUpHandler h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        foreach (IPointerClickHandler h in go.GetComponents<IPointerClickHandler>()) h.OnPointerClick(e);
        Button button = go.GetComponent<Button>();
        // The Button and Toggle are driven here as well as through the handlers. A Button that is
        // disabled or not interactable is skipped.
        if (button != null && button.interactable && button.enabled)
        {
            button.onClick.Invoke();
        }
        Toggle toggle = go.GetComponent<Toggle>();
        if (toggle != null && toggle.interactable)
        {
            toggle.isOn = !toggle.isOn;
        }
        Engine.Frame();
    }

    /// <summary>Drags the object at one path onto another, with the finger held down.</summary>
    public static void Drag(GameObject from, GameObject to)
    {
        PointerEventData e = Pointer(from);
        Input.SetMousePosition(from.transform.position);
        // The button stays held from pointer-down until after the drop, so code that polls Input
        // sees a finger down for the whole drag.
        Input.SetMouseButton(0, true);
        foreach (IPointerDownHandler h in from.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        Engine.Frame();
        e.position = to.transform.position;
        // This raycast names the target, so drag, drop and end-drag handlers can read which object
        // is under the pointer.
        e.pointerCurrentRaycast = new RaycastResult { gameObject = to };
        foreach (IDragHandler h in from.GetComponents<IDragHandler>()) h.OnDrag(e);
        Input.SetMousePosition(to.transform.position);
        Engine.Frame();
        // The drop goes to the target's handlers and the end-drag to the source's. Pointer-up
        // comes last, after the release frame.
        foreach (IDropHandler h in to.GetComponents<IDropHandler>()) h.OnDrop(e);
        foreach (IEndDragHandler h in from.GetComponents<IEndDragHandler>()) h.OnEndDrag(e);
        Input.SetMouseButton(0, false);
        Engine.Frame();
        foreach (IPointerUpHandler h in from.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        Engine.Frame();
    }

    /// <summary>
    /// pointerPress and pointerDrag both name the same object, which is the one the gesture starts
    /// on.
    /// </summary>
    static PointerEventData Pointer(GameObject go)
    {
        return new PointerEventData(EventSystem.current)
        {
            position = go.transform.position,
            pointerPress = go,
            pointerDrag = go
        };
    }
}
