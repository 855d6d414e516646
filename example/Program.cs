using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

public static class Program
{
    // An optional argument names the platform (Android, IPhonePlayer); a desktop player otherwise.
    public static void Main(string[] args)
    {
        if (args.Length > 0) Application.platform = Enum.Parse<RuntimePlatform>(args[0]);
        Scenes.Register();
        SceneManager.LoadScene("garage");
        // The scene is built at the end of the first frame; its scripts start in the second.
        EngineLoop.Frame();
        EngineLoop.Frame();
        Commands.Show();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            try { Commands.Execute(line); }
            catch (Exception e) { Console.WriteLine("error: " + e.Message); }
        }
    }
}

// One command a line (see README.md); each prints what changed on screen.
public static class Commands
{
    static GameObject pressed;
    static string scene;
    static Dictionary<Text, string> texts = new Dictionary<Text, string>();
    static Dictionary<GameObject, bool> shown = new Dictionary<GameObject, bool>();

    public static void Execute(string line)
    {
        string[] w = line.Trim().Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0 || w[0].StartsWith("#")) return;
        GameObject go;
        switch (w[0])
        {
            case "mouse":
                Input.mousePosition = new Vector3(F(w[1]), F(w[2]), 0);
                if (pressed != null)
                    foreach (IDragHandler h in pressed.GetComponents<IDragHandler>()) h.OnDrag(Pointer());
                break;
            case "down":
                go = w.Length > 1 ? Find(w[1]) : null;
                if (w.Length > 1 && go == null) return;
                Input.SetMouseButton(true);
                pressed = go;
                if (go != null)
                    foreach (IPointerDownHandler h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(Pointer());
                break;
            case "up":
                Input.SetMouseButton(false);
                if (pressed != null)
                    foreach (IPointerUpHandler h in pressed.GetComponents<IPointerUpHandler>()) h.OnPointerUp(Pointer());
                pressed = null;
                break;
            case "call":
                go = Find(w[1]);
                if (go == null) return;
                if (w[2] == "SetActive") go.SetActive(w[3] == "true" || w[3] == "1");
                else if (w.Length > 3) go.SendMessage(w[2], Arg(w[3]));
                else go.SendMessage(w[2]);
                break;
            case "axis":
                Input.SetAxis(string.Join(" ", w, 1, w.Length - 2), F(w[w.Length - 1]));
                break;
            case "key":
                Input.SetKey(Enum.Parse<KeyCode>(w[1]), w[2] == "1");
                break;
            case "touch":
                string[] n = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Touch[] touches = new Touch[(n.Length - 1) / 4];
                for (int i = 0; i < touches.Length; i++)
                    touches[i] = new Touch { position = new Vector2(F(n[4 * i + 1]), F(n[4 * i + 2])), deltaPosition = new Vector2(F(n[4 * i + 3]), F(n[4 * i + 4])) };
                Input.SetTouches(touches);
                EngineLoop.Frame();
                Input.SetTouches();
                Show();
                return;
            case "wait":
                EngineLoop.Run(F(w[1]));
                Show();
                return;
            default:
                Console.WriteLine("unknown command: " + line);
                return;
        }
        EngineLoop.Frame();
        Show();
    }

    static float F(string s)
    {
        return float.Parse(s, CultureInfo.InvariantCulture);
    }

    static object Arg(string s)
    {
        if (int.TryParse(s, out int i)) return i;
        if (s == "true" || s == "false") return s == "true";
        return s;
    }

    static PointerEventData Pointer()
    {
        return new PointerEventData { position = new Vector2(Input.mousePosition.x, Input.mousePosition.y) };
    }

    // By name among all scene objects, inactive ones too; an active one wins.
    public static GameObject Find(string name)
    {
        GameObject found = null;
        foreach (Transform t in Object.FindObjectsOfType<Transform>(true))
            if (t.name == name && (found == null || !found.activeInHierarchy)) found = t.gameObject;
        if (found == null) Console.WriteLine("no " + name);
        return found;
    }

    // Prints changed texts and shown/hidden UI objects; a new scene prints its visible texts.
    public static void Show()
    {
        string now = SceneManager.GetActiveScene().name;
        bool fresh = now != scene;
        if (fresh) Console.WriteLine("scene " + now);
        scene = now;
        var newTexts = new Dictionary<Text, string>(ReferenceEqualityComparer.Instance);
        var newShown = new Dictionary<GameObject, bool>(ReferenceEqualityComparer.Instance);
        foreach (Transform t in Object.FindObjectsOfType<Transform>(true))
        {
            GameObject go = t.gameObject;
            if (t is RectTransform)
            {
                if (!fresh && shown.TryGetValue(go, out bool was) && was != go.activeSelf)
                    Console.WriteLine(go.name + (go.activeSelf ? " shown" : " hidden"));
                newShown[go] = go.activeSelf;
            }
            Text text = go.GetComponent<Text>();
            if (text != null)
            {
                string s = text.text ?? "";
                if (fresh || !texts.TryGetValue(text, out string old)) old = "";
                if (s != old && (!fresh || go.activeInHierarchy))
                    Console.WriteLine(go.name + ": " + s);
                newTexts[text] = s;
            }
        }
        texts = newTexts;
        shown = newShown;
    }
}
