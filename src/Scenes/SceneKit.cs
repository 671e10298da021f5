/*
 * What a scene file holds, written as code. Node and UI make objects with their components; Fill
 * does what the inspector would: a field that refers to the one script of its type in the scene
 * points at it, a blank UI field gets a new object named after the field (a panel, a text, a button
 * with its label, a toggle or slider widget), and art fields get blank placeholders. The scene code
 * sets by hand only what has structure or values.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class SceneKit
{
    static Texture2D blank;
    static Sprite blankSprite;

    /// <summary>A blank white texture, the placeholder of missing art.</summary>
    public static Texture2D Blank
    {
        get
        {
            if (blank == null) blank = NewBlank();
            return blank;
        }
    }

    /// <summary>A texture of its own, for fields whose texture the scripts may destroy.</summary>
    public static Texture2D NewBlank()
    {
        Texture2D t = new Texture2D(8, 8);
        t.SetPixels32(Resources.Load<Texture2D>("Blank").GetPixels32());
        t.Apply();
        return t;
    }

    public static Sprite BlankSprite
    {
        get
        {
            if (blankSprite == null) blankSprite = Sprite.Create(Blank, new Rect(0, 0, Blank.width, Blank.height), new Vector2(0.5f, 0.5f));
            return blankSprite;
        }
    }

    public static GameObject Node(string name, Transform parent, params Type[] components)
    {
        GameObject go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    public static GameObject UI(string name, Transform parent, params Type[] components)
    {
        Type[] all = new Type[components.Length + 1];
        all[0] = typeof(RectTransform);
        components.CopyTo(all, 1);
        return Node(name, parent, all);
    }

    public static T Add<T>(string name, Transform parent) where T : Component
    {
        return UI(name, parent).AddComponent<T>();
    }

    /// <summary>A panel with a child panel for each name, as templates and holders are built.</summary>
    public static GameObject Panel(string name, Transform parent, params string[] children)
    {
        GameObject go = UI(name, parent);
        foreach (string child in children) UI(child, go.transform);
        return go;
    }

    /// <summary>A UI control of the given type, with what Unity's menu adds: an Image behind
    /// buttons and fields, a label under a button, the fill of a slider.</summary>
    public static Component Control(Type type, string name, Transform parent)
    {
        if (type == typeof(Button))
        {
            GameObject b = UI(name, parent, typeof(Image), typeof(Button));
            UI("Text", b.transform, typeof(Text)).GetComponent<Text>().text = name;
            return b.GetComponent<Button>();
        }
        if (type == typeof(Slider))
        {
            Slider s = UI(name, parent, typeof(Slider)).GetComponent<Slider>();
            s.fillRect = UI("Fill", s.transform, typeof(Image)).GetComponent<RectTransform>();
            return s;
        }
        if (type == typeof(InputField))
        {
            InputField f = UI(name, parent, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            f.textComponent = UI("Text", f.transform, typeof(Text)).GetComponent<Text>();
            return f;
        }
        if (type == typeof(Toggle) || type == typeof(Dropdown)) return UI(name, parent, typeof(Image), type).GetComponent(type);
        if (type == typeof(RectTransform)) return UI(name, parent).transform;
        if (type == typeof(myToggle))
        {
            myToggle t = UI(name, parent, typeof(Image), typeof(Button), typeof(myToggle)).GetComponent<myToggle>();
            t.thisRect = t.GetComponent<RectTransform>();
            t.handle = UI("handle", t.transform, typeof(Image)).GetComponent<RectTransform>();
            return t;
        }
        if (type == typeof(GetColorPicker)) return UI(name, parent, typeof(Image), typeof(Button), typeof(GetColorPicker)).GetComponent(type);
        if (type == typeof(MySlider))
        {
            MySlider m = Add<MySlider>(name, parent);
            Fill(m, m.transform);
            return m;
        }
        return UI(name, parent, type).GetComponent(type);
    }

    static readonly HashSet<Type> widgets = new HashSet<Type>
    {
        typeof(Text), typeof(Image), typeof(RawImage), typeof(Button), typeof(Toggle), typeof(Slider), typeof(InputField),
        typeof(Dropdown), typeof(RectTransform), typeof(CanvasGroup), typeof(myToggle), typeof(GetColorPicker), typeof(MySlider), typeof(Shape),
    };

    /// <summary>Fills the empty serialized fields of a script but those named in skip; blank UI objects go under ui.</summary>
    public static T Fill<T>(T script, Transform ui, params string[] skip) where T : Component
    {
        for (Type t = script.GetType(); t != typeof(MonoBehaviour) && t != typeof(Graphic); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false) || f.IsDefined(typeof(HideInInspector), false) || System.Array.IndexOf(skip, f.Name) >= 0) continue;
                object value = f.GetValue(script);
                if (value is UnityEngine.Object o ? o : value != null) continue;
                object made = Make(f.FieldType, f.Name, ui);
                if (made != null) f.SetValue(script, made);
            }
        }
        return script;
    }

    static object Make(Type type, string name, Transform ui)
    {
        if (type == typeof(GameObject)) return UI(name, ui);
        if (widgets.Contains(type)) return Control(type, name, ui);
        if (type == typeof(Texture2D) || type == typeof(Texture)) return NewBlank();
        if (type == typeof(Sprite)) return BlankSprite;
        if (type == typeof(Material)) return new Material(Shader.Find("Standard"));
        if (type == typeof(Shader)) return Shader.Find(name);
        if (type == typeof(TextAsset)) return new TextAsset(string.Empty);
        if (typeof(MonoBehaviour).IsAssignableFrom(type))
        {
            UnityEngine.Object[] found = Resources.FindObjectsOfTypeAll<MonoBehaviour>();
            MonoBehaviour one = null;
            foreach (MonoBehaviour m in found)
            {
                if (!type.IsInstanceOfType(m)) continue;
                if (one != null) return null;
                one = m;
            }
            return one;
        }
        return null;
    }

    /// <summary>Buttons or other controls, one per name, under parent.</summary>
    public static T[] Controls<T>(Transform parent, params string[] names) where T : Component
    {
        T[] list = new T[names.Length];
        for (int i = 0; i < names.Length; i++) list[i] = (T)Control(typeof(T), names[i], parent);
        return list;
    }

    public static void Hide(params GameObject[] objects)
    {
        foreach (GameObject go in objects) go.SetActive(false);
    }

    public static void Options(Dropdown dropdown, params string[] options)
    {
        foreach (string o in options) dropdown.options.Add(new Dropdown.OptionData(o));
    }

    /// <summary>An EventTrigger entry of the object (its trigger added when it has none) calling the target's method.</summary>
    public static void Bind(GameObject control, EventTriggerType type, UnityEngine.Object target, string method, object argument = null)
    {
        EventTrigger trigger = control.GetComponent<EventTrigger>();
        if (trigger == null) trigger = control.AddComponent<EventTrigger>();
        EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
        entry.callback.AddPersistentCall(target, method, argument);
        trigger.triggers.Add(entry);
    }
}
