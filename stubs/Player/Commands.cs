// Stand-in for the phone's screen and touch input: each typed command plays a user's action
// (a button binding, a click, typing, a touch) and is followed by frames until the scene settles a
// moment. The tests drive the app through this class, as the player does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

public class Commands
{
    /// <summary>Registers the scenes, boots scene Loader and runs frames until scene Main has started.</summary>
    public static Commands Start()
    {
        Scenes.Register();
        EngineHost.Boot("Loader");
        Commands commands = new Commands();
        for (int i = 0; i < 3000 && EngineHost.activeScene != "Main"; i++) EngineHost.Frame();
        commands.Frames(60);
        return commands;
    }

    public void Run(string line)
    {
        line = line.Trim();
        if (line.Length == 0 || line.StartsWith("#")) return;
        Console.Out.WriteLine("> " + line);
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string rest = words.Length > 2 ? line.Substring(line.IndexOf(words[1], words[0].Length) + words[1].Length).Trim() : string.Empty;
        try
        {
            switch (words[0])
            {
                case "call": Call(words[1], words[2..]); break;
                case "click": Done(PointerInput.Click(Active(line.Substring(words[0].Length).Trim()))); break; // a name may hold spaces ("Vertex paint")
                case "type": Done(PointerInput.Type(Active(words[1]).GetComponent<InputField>(), rest)); break;
                case "choose": Done(PointerInput.Choose(Active(words[1]).GetComponent<Dropdown>(), int.Parse(words[2]))); break;
                case "slide": Done(PointerInput.Slide(Active(words[1]).GetComponent<Slider>(), float.Parse(words[2], CultureInfo.InvariantCulture))); break;
                case "toggle": Done(PointerInput.SetToggle(Active(words[1]).GetComponent<Toggle>(), words[2] == "on")); break;
                case "touch": Touch(words); break;
                case "press": Done(PointerInput.Press(Active(words[1]), words.Length > 4 ? int.Parse(words[4]) : 0, Point(words, 2))); break;
                case "drag": Drag(words); return;
                case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true)); break;
                case "keyboard":
                    TouchScreenKeyboard.active.text = line.Substring(9);
                    TouchScreenKeyboard.active.done = true;
                    break;
                case "wait": Frames(Mathf.CeilToInt(float.Parse(words[1], CultureInfo.InvariantCulture) / Time.step)); return;
                case "show": Console.Out.Write(Show(words.Length > 1 ? line.Substring(words[0].Length).Trim() : "Canvas")); return;
                case "quit": Application.Quit(); return;
                default: Console.Out.WriteLine("Unknown command: " + words[0]); return;
            }
        }
        catch (TargetInvocationException e)
        {
            Debug.LogException(e.InnerException);
        }
        catch (Exception e) when (e is ArgumentException || e is InvalidOperationException || e is FormatException || e is IndexOutOfRangeException)
        {
            Console.Out.WriteLine("Cannot do that: " + e.Message);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Settle();
    }

    static void Done(bool done)
    {
        if (!done) Console.Out.WriteLine("(nothing happens: the control is off or disabled)");
    }

    /// <summary>Runs frames until the scene settles a moment (20 frames without a request on the wire, so that
    /// requests a coroutine makes one after another count as one wait); while a request is on the wire, frames keep real time.</summary>
    public void Settle()
    {
        for (int i = 0, quiet = 0; quiet < 20 && i < 3000; i++)
        {
            quiet = NetworkActivity.pending > 0 ? 0 : quiet + 1;
            if (quiet == 0) Thread.Sleep(5);
            EngineHost.Frame();
        }
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            if (NetworkActivity.pending > 0) Thread.Sleep(5);
            EngineHost.Frame();
        }
        Settle();
    }

    /// <summary>Finds an object by its names from the root, "/"-separated, active or not; "name#N" is the
    /// N-th (from 0) of several children of that name, as the rows of a list.</summary>
    public static GameObject Find(string path)
    {
        string[] parts = path.Split('/');
        foreach (GameObject go in Resources.FindObjectsOfTypeAll<Transform>().Select(t => t.gameObject))
        {
            if (go.transform.parent != null || go.name != parts[0]) continue;
            Transform t = go.transform;
            for (int p = 1; p < parts.Length && t != null; p++)
            {
                string[] name = parts[p].Split('#');
                int n = name.Length > 1 ? int.Parse(name[1]) : 0;
                Transform next = null;
                for (int i = 0; i < t.childCount && next == null; i++)
                {
                    if (t.GetChild(i).name == name[0] && n-- == 0) next = t.GetChild(i);
                }
                t = next;
            }
            if (t != null) return t.gameObject;
        }
        throw new ArgumentException("No object at " + path);
    }

    static GameObject Active(string path)
    {
        GameObject go = Find(path);
        if (!go.activeInHierarchy) throw new InvalidOperationException(path + " is not on screen");
        return go;
    }

    /// <summary>"call Type.method args" or "call PATH:Type.method args", as a UI button's binding calls it.</summary>
    void Call(string target, string[] args)
    {
        string path = null;
        if (target.Contains(':'))
        {
            path = target.Substring(0, target.IndexOf(':'));
            target = target.Substring(path.Length + 1);
        }
        string typeName = target.Substring(0, target.LastIndexOf('.'));
        string method = target.Substring(typeName.Length + 1);
        Component component = null;
        IEnumerable<Component> candidates = path != null ? Find(path).GetComponents<Component>() : Resources.FindObjectsOfTypeAll<Component>();
        foreach (Component c in candidates)
        {
            if (c.GetType().Name == typeName && (component == null || c.gameObject.activeInHierarchy && !component.gameObject.activeInHierarchy)) component = c;
        }
        if (component == null) throw new ArgumentException("No " + typeName + " in the scene");
        foreach (MethodInfo m in component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
        {
            ParameterInfo[] ps = m.GetParameters();
            if (m.Name != method || args.Length > ps.Length || args.Length < ps.Count(p => !p.HasDefaultValue)) continue;
            object[] values = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) values[i] = i < args.Length ? Parse(args[i], ps[i].ParameterType) : ps[i].DefaultValue;
            object result = m.Invoke(component, values);
            if (m.ReturnType != typeof(void)) Console.Out.WriteLine("=> " + result);
            return;
        }
        throw new ArgumentException("No method " + method + " with " + args.Length + " arguments on " + typeName);
    }

    static object Parse(string text, Type type)
    {
        if (type == typeof(string)) return text;
        if (type.IsEnum) return Enum.Parse(type, text);
        if (type == typeof(bool)) return text == "on" || text == "true" || text == "1";
        if (type == typeof(GameObject)) return Find(text);
        if (typeof(Component).IsAssignableFrom(type)) return Find(text).GetComponent(type);
        return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
    }

    static Vector2 Point(string[] words, int at)
    {
        return new Vector2(float.Parse(words[at], CultureInfo.InvariantCulture), float.Parse(words[at + 1], CultureInfo.InvariantCulture));
    }

    /// <summary>"touch down|move|up X Y [finger] [X Y finger ...]": each finger changes in the same frame.</summary>
    void Touch(string[] words)
    {
        TouchPhase phase = words[1] == "down" ? TouchPhase.Began : words[1] == "up" ? TouchPhase.Ended : TouchPhase.Moved;
        for (int i = 2; i < words.Length; i += 3)
        {
            int finger = words.Length > i + 2 ? int.Parse(words[i + 2]) : 0;
            Input.SetTouch(finger, phase, Point(words, i));
        }
    }

    void Drag(string[] words)
    {
        float[] v = new float[4];
        for (int i = 0; i < 4; i++) v[i] = float.Parse(words[i + 1], CultureInfo.InvariantCulture);
        int steps = words.Length > 5 ? int.Parse(words[5]) : 10;
        Input.SetTouch(0, TouchPhase.Began, new Vector2(v[0], v[1]));
        EngineHost.Frame();
        EngineHost.Frame();
        for (int s = 1; s <= steps; s++)
        {
            Input.SetTouch(0, TouchPhase.Moved, Vector2.Lerp(new Vector2(v[0], v[1]), new Vector2(v[2], v[3]), (float)s / steps));
            EngineHost.Frame();
            EngineHost.Frame();
        }
        Input.SetTouch(0, TouchPhase.Ended, new Vector2(v[2], v[3]));
        Settle();
    }

    /// <summary>The screen: the active UI under path, one object a line, with its texts and states.</summary>
    public static string Show(string path)
    {
        StringBuilder sb = new StringBuilder();
        Show(Find(path).transform, 0, sb);
        return sb.ToString();
    }

    static void Show(Transform t, int depth, StringBuilder sb)
    {
        if (!t.gameObject.activeInHierarchy) return;
        sb.Append(' ', depth * 2).Append(t.gameObject.name);
        foreach (Component c in t.GetComponents<Component>())
        {
            switch (c)
            {
                case Text text: sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"'); break;
                case InputField f: sb.Append(" [input \"").Append(f.text).Append("\"]"); break;
                case Toggle tg: sb.Append(tg.isOn ? " [on]" : " [off]"); break;
                case Slider s: sb.Append(" [slider ").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append(']'); break;
                case Dropdown d: sb.Append(" [choice ").Append(d.value).Append(d.value < d.options.Count ? " " + d.options[d.value].text : string.Empty).Append(']'); break;
                case Button b: sb.Append(b.interactable ? " [button]" : " [button, disabled]"); break;
                case RawImage r when r.texture != null: sb.Append(" [image ").Append(r.texture.width).Append('x').Append(r.texture.height).Append(']'); break;
            }
        }
        sb.Append('\n');
        for (int i = 0; i < t.childCount; i++) Show(t.GetChild(i), depth + 1, sb);
    }
}
