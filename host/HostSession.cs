// The host's command layer: boots the scenes and applies typed commands; tests drive it in simulated time.
using System;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Commands: press PATH, type PATH TEXT, slide PATH VALUE, pick PATH INDEX, key KEYCODE, wait SECONDS, screen, quit.
/// PATH is the name path from a scene root, e.g. UIManager/HomeScreenUI/StatsButton (NAME#2, NAME#3 for later siblings of one
/// name). Run returns what the command prints.
/// </summary>
public class HostSession
{
    public const float FRAME_TIME = 1f / 30f;

    public void Boot()
    {
        EngineHost.Reset();
        Scenes.Register();
        SceneManager.LoadScene(Scenes.START_SCENE);
        EngineHost.Step(FRAME_TIME);
    }

    /// <summary>Runs one command; wait steps frames of FRAME_TIME without sleeping.</summary>
    public string Run(string command)
    {
        string[] parts = command.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0)
        {
            return "";
        }
        try
        {
            switch (parts[0])
            {
                case "press": return Press(parts[1]);
                case "type": return Type(parts[1], parts.Length > 2 ? parts[2] : "");
                case "slide": return Slide(parts[1], float.Parse(parts[2], CultureInfo.InvariantCulture));
                case "pick": return Pick(parts[1], int.Parse(parts[2], CultureInfo.InvariantCulture));
                case "key":
                    EngineHost.PressKey(Enum.Parse<KeyCode>(parts[1], true));
                    return "";
                case "wait":
                    Wait(float.Parse(parts[1], CultureInfo.InvariantCulture));
                    return "";
                case "screen": return Screen();
                case "quit":
                    EngineHost.Quit();
                    return "";
                default: return "error: unknown command '" + parts[0] + "'\n";
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException || e is OverflowException)
        {
            return "error: cannot read '" + command.Trim() + "'\n";
        }
        catch (Exception e)
        {
            // As the engine's event system does: a script's exception is logged and the program goes on.
            Debug.LogException(e);
            return "";
        }
    }

    public void Wait(float seconds)
    {
        for (float t = 0; t < seconds - 1e-4f; t += FRAME_TIME)
        {
            EngineHost.Step(FRAME_TIME);
        }
    }

    private static string Press(string path)
    {
        GameObject go = EngineHost.Find(path);
        if (go == null)
        {
            return "error: nothing at " + path + "\n";
        }
        Selectable control = go.GetComponent<Button>();
        if (control == null)
        {
            control = go.GetComponent<Toggle>();
        }
        if (control == null)
        {
            return "error: " + path + " has no Button or Toggle\n";
        }
        string blocked = Blocked(control, path);
        if (blocked != null)
        {
            return blocked;
        }
        EngineHost.PressKey(KeyCode.Mouse0);
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        return "";
    }

    private static string Type(string path, string text)
    {
        InputField field = Control<InputField>(path, out string error);
        if (field == null)
        {
            return error;
        }
        field.text = text;
        field.onEndEdit.Invoke(field.text);
        return "";
    }

    private static string Slide(string path, float value)
    {
        Slider slider = Control<Slider>(path, out string error);
        if (slider != null)
        {
            slider.value = value;
        }
        return error ?? "";
    }

    private static string Pick(string path, int index)
    {
        Dropdown dropdown = Control<Dropdown>(path, out string error);
        if (dropdown != null)
        {
            dropdown.value = index;
        }
        return error ?? "";
    }

    private static T Control<T>(string path, out string error) where T : Selectable
    {
        GameObject go = EngineHost.Find(path);
        T control = go == null ? null : go.GetComponent<T>();
        error = go == null ? "error: nothing at " + path + "\n"
            : control == null ? "error: " + path + " has no " + typeof(T).Name + "\n"
            : Blocked(control, path);
        return error == null ? control : null;
    }

    // What a pointer could not reach: an inactive or disabled control, one that is not interactable (itself or
    // through a CanvasGroup), one under a CanvasGroup that does not block raycasts, or one outside the highest open
    // screen of those that UIManager shows over the others with their own full-screen background.
    private static string Blocked(Selectable control, string path)
    {
        if (!control.IsActive() || !control.IsInteractable())
        {
            return "error: " + path + " is not active or not interactable\n";
        }
        UIManager ui = control.GetComponentInParent<UIManager>();
        UIScreen cover = ui == null ? null : new UIScreen[] { ui.VersionErrorUIInstance, ui.GenericWarningUIInstance, ui.LinkErrorUInstance }.FirstOrDefault(s => s.IsShowing);
        for (Transform t = control.transform; t != null; t = t.parent)
        {
            if (cover != null && t == cover.transform)
            {
                cover = null;
            }
            foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
            {
                if (group.enabled && !group.blocksRaycasts)
                {
                    return "error: " + path + " does not take pointer input\n";
                }
            }
        }
        return cover == null ? null : "error: " + path + " is covered by " + cover.name + "\n";
    }

    /// <summary>Every active UI element and the menu's car model on screen (no CanvasGroup above it at alpha 0, not on a page of the scrollable
    /// menu that is scrolled a whole page width of 800 to the side), one line each: path, kind, state.</summary>
    public string Screen()
    {
        StringBuilder text = new StringBuilder();
        foreach (GameObject root in EngineHost.Roots)
        {
            Describe(root.transform, EngineHost.PathName(root.transform), text);
        }
        return text.Length == 0 ? "(nothing on screen)\n" : text.ToString();
    }

    private static void Describe(Transform t, string path, StringBuilder text)
    {
        if (!t.gameObject.activeInHierarchy)
        {
            return;
        }
        foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
        {
            if (group.enabled && group.alpha <= 0)
            {
                return;
            }
        }
        if (t.GetComponent<UIScreen>() != null && t.parent != null && t.parent.GetComponentInParent<ScrollableMainMenu>() != null
            && Mathf.Abs(t.position.x) >= 800)
        {
            return;
        }
        foreach (Component c in t.GetComponents<Component>())
        {
            string state = State(c);
            if (state != null)
            {
                text.Append(path).Append("  ").Append(state).Append('\n');
            }
        }
        for (int i = 0; i < t.childCount; i++)
        {
            Transform child = t.GetChild(i);
            Describe(child, path + "/" + EngineHost.PathName(child), text);
        }
    }

    private static string State(Component c)
    {
        if (c is Behaviour b && !b.enabled)
        {
            return null;
        }
        CultureInfo inv = CultureInfo.InvariantCulture;
        string off = c is Selectable s && !s.IsInteractable() ? " (not interactable)" : "";
        switch (c)
        {
            case Text x: return "text \"" + x.text.Replace("\n", "\\n") + "\"";
            case MeshRenderer _ when c.GetComponentInParent<CarRenderTexture>() != null: return "car model";
            case Image x: return "image" + (x.sprite != null ? " " + x.sprite.name : "") + (x.fillAmount < 1 ? " fill " + x.fillAmount.ToString("0.##", inv) : "")
                + (x.color.a < 1 ? " alpha " + x.color.a.ToString("0.##", inv) : "");
            case Button _: return "button" + off;
            case Toggle x: return "toggle " + (x.isOn ? "on" : "off") + off;
            case Slider x: return string.Format(inv, "slider {0} [{1}..{2}]{3}", x.value, x.minValue, x.maxValue, off);
            case Scrollbar x: return string.Format(inv, "scrollbar {0}", x.value);
            case InputField x: return "input \"" + x.text + "\"" + off;
            case Dropdown x: return "dropdown " + x.value + (x.value < x.options.Count ? " \"" + x.options[x.value].text + "\"" : "") + off;
            default: return null;
        }
    }
}
