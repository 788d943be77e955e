// The start: does the engine's part and no more. It points the game's URLs at the local servers from a
// setting, registers the root objects of each scene, loads scene 0 and hands touches to the game's UI.
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using UnityEngine;

/// <summary>
/// The JSON keys must match these property names exactly, because JsonSerializer's defaults are
/// case-sensitive. A missing key leaves its property null.
/// </summary>
public class Settings
{
    public string GatewayURL { get; set; }
    public string CDN_URL { get; set; }
    public string NoticeURL { get; set; }
    /// <summary>The device's storage; empty: a new folder for each run.</summary>
    public string PersistentDataPath { get; set; }

    public static Settings Read(string file)
    {
        return JsonSerializer.Deserialize<Settings>(File.ReadAllText(file));
    }
}

public static class Start
{
    /// <summary>The scenes the code loads by build id, as the root prefab files each one holds.</summary>
    public static void RegisterScenes()
    {
        Player.RegisterScene(GameStart.LoginScene, "scenes/launcher", "scenes/login");
        Player.RegisterScene(GameStart.LoadingScene, "scenes/loading");
        Player.RegisterScene(GameStart.CityScene, "scenes/city");
        Player.RegisterScene(GameStart.BattleScene, "scenes/battle");
    }

    /// <summary>Applies the settings and loads scene 0.</summary>
    public static void Boot(Settings settings)
    {
        URL.GatewayURL = settings.GatewayURL;
        URL.CDN_URL = settings.CDN_URL;
        URL.NoticeURL = settings.NoticeURL;
        // An empty path gives a fresh temporary folder each run, so no stored state carries over
        // between runs. A relative path is resolved against the current directory.
        Application.persistentDataPath = string.IsNullOrEmpty(settings.PersistentDataPath)
            ? Path.Combine(Path.GetTempPath(), "arpg-" + Guid.NewGuid().ToString("N"))
            : Path.GetFullPath(settings.PersistentDataPath);
        RegisterScenes();
        // The scenes must be registered before the first level loads.
        Player.LoadLevel(GameStart.LoginScene);
    }

    /// <summary>An active object by its path from a root, or the one active object whose path ends with it.
    /// A name shared by siblings takes its place among them: <c>Server[1]</c>, as <c>show</c> prints it.</summary>
    public static GameObject Find(string path)
    {
        GameObject found = null;
        // GetComponentsInChildren skips inactive objects by default, so only active objects can be
        // found.
        foreach (GameObject root in Player.Roots())
            foreach (Transform t in root.GetComponentsInChildren<Transform>())
            {
                string full = PathOf(t);
                // The "/" in front of the suffix means "Ok" matches "Panel/Ok" but not
                // "Panel/BtnOk".
                if (full != path && !full.EndsWith("/" + path))
                    continue;
                if (found != null && full != path)
                    throw new ArgumentException("more than one object ends with " + path);
                found = t.gameObject;
                // An exact full path ends the search at once, even after a suffix match was seen.
                if (full == path)
                    return found;
            }
        if (found == null)
            throw new ArgumentException("no active object " + path);
        return found;
    }

    public static void Tap(string path)
    {
        Button(path).SimulateClick();
    }

    /// <summary>A finger pressing on a button and staying, until Release.</summary>
    public static void Press(string path)
    {
        Button(path).SimulateDown();
    }

    public static void Release(string path)
    {
        Button(path).SimulateUp();
    }

    /// <summary>A finger pressing on a button, moving by (dx, dy) on the screen and lifting.</summary>
    public static void Swipe(string path, float dx, float dy)
    {
        tk2dUIItem item = Button(path);
        item.SimulateDown();
        item.SimulateUp(new Vector2(dx, dy));
    }

    static tk2dUIItem Button(string path)
    {
        tk2dUIItem item = Find(path).GetComponent<tk2dUIItem>();
        // A disabled item counts as no button, matching the [disabled] mark that show prints.
        if (item == null || !item.enabled)
            throw new ArgumentException(path + " is not a button");
        return item;
    }

    public static void Type(string path, string text)
    {
        tk2dUITextInputEx input = Find(path).GetComponent<tk2dUITextInputEx>();
        if (input == null)
            throw new ArgumentException(path + " is not a text input");
        input.Text = text;
    }

    public static string PathOf(Transform t)
    {
        return t.parent == null ? t.name : PathOf(t.parent) + "/" + NameOf(t);
    }

    /// <summary>The name, with its place among same-named siblings when it has some.</summary>
    static string NameOf(Transform t)
    {
        int index = 0, count = 0;
        // Enumerating a Transform walks its direct children in order. The index counts from 0
        // among same-named siblings: of three children called "Server", the second is "Server[1]",
        // while a unique name gets no index.
        foreach (Transform sibling in t.parent)
            if (sibling.name == t.name)
            {
                if (sibling == t)
                    index = count;
                count++;
            }
        return count > 1 ? t.name + "[" + index + "]" : t.name;
    }

    /// <summary>The active objects as an indented tree: names, the game's components, texts, sprites, buttons.</summary>
    public static string Show(GameObject from = null)
    {
        StringBuilder text = new StringBuilder();
        if (from != null)
            Print(from.transform, 0, text);
        else
            foreach (GameObject root in Player.Roots())
                if (root.activeInHierarchy)
                    Print(root.transform, 0, text);
        return text.ToString();
    }

    static void Print(Transform t, int depth, StringBuilder text)
    {
        text.Append(' ', depth * 2).Append(t.parent == null ? t.name : NameOf(t));
        foreach (Component c in t.GetComponents<Component>())
            text.Append(Describe(c));
        text.AppendLine();
        // An inactive child gets a single line, one level deeper, with nothing printed beneath it.
        foreach (Transform child in t)
            if (child.gameObject.activeSelf)
                Print(child, depth + 1, text);
            else
                text.Append(' ', depth * 2 + 2).Append(NameOf(child)).AppendLine(" (hidden)");
    }

    static string Describe(Component c)
    {
        // Each component yields at most one tag, taken from the first type check that matches.
        if (c is TextMesh) return " \"" + Escape(((TextMesh)c).text) + "\"";
        if (c is tk2dTextMesh) return " \"" + Escape(((tk2dTextMesh)c).text) + "\"";
        if (c is tk2dBaseSprite) return string.IsNullOrEmpty(((tk2dBaseSprite)c).spriteName) ? "" : " <" + ((tk2dBaseSprite)c).spriteName + ">";
        if (c is tk2dUIToggleButton) return ((tk2dUIToggleButton)c).IsOn ? " [on]" : " [off]";
        if (c is tk2dUIItem) return ((tk2dUIItem)c).enabled ? " [button]" : " [disabled]";
        if (c is tk2dUITextInputEx) return " [input \"" + Escape(((tk2dUITextInputEx)c).Text) + "\"]";
        if (c is tk2dUIProgressBar) return " [bar " + ((tk2dUIProgressBar)c).Value.ToString("0.00") + "]";
        // Other components from the game's own assembly print their type name in braces; engine
        // components print nothing.
        if (c.GetType().Assembly == typeof(GameStart).Assembly) return " {" + c.GetType().Name + "}";
        return "";
    }

    static string Escape(string s)
    {
        // Newlines are escaped so each object stays on one line, and a null text prints as "".
        return (s ?? "").Replace("\n", "\\n");
    }
}
