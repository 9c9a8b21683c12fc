using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds the game, loads scene 0 and turns typed lines into host events, each
/// followed by frames.
/// </summary>
public class Host
{
    public Host()
    {
        Engine.Reset();
        Farm.Build();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
        Engine.Frame();
    }

    static float F(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    static string Path(string control) => control.StartsWith("<") ? control
        : (control is "leftStick" or "buttonSouth" or "rightTrigger" ? "<Gamepad>/" : "<Keyboard>/") + control;

    static T Find<T>(string name) where T : Component => UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(c => c.gameObject.name == name);

    public static void Run(float seconds)
    {
        float end = Time.time + seconds;
        do Engine.Frame(); while (Time.time < end && !Engine.quit);
    }

    public void Do(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (w.Length == 0) return;
        string rest = line.Trim().Substring(w[0].Length).Trim();
        switch (w[0])
        {
            case "click":
                if (Find<Button>(rest) is Button button && button.interactable) button.onClick.Invoke();
                break;
            case "slide":
                Find<Slider>(w[1]).value = F(w[2]);
                break;
            case "type":
                UnityEngine.Object.FindObjectsOfType<TMP_InputField>()[0].text = rest;
                break;
            case "hold":
                Controls.Set(Path(w[1]), w.Length > 4 ? new Vector2(F(w[3]), F(w[4])) : new Vector2(1, 0));
                Run(F(w[2]));
                Controls.Set(Path(w[1]), default);
                break;
            case "press":
                Controls.Set(Path(w[1]), new Vector2(1, 0));
                Engine.Frame();
                Controls.Set(Path(w[1]), default);
                break;
            case "call":
                Call(w[1], w.Skip(2).ToArray());
                break;
            case "other-room":
                PhotonNetwork.OpenRoomAsOther(w[1], 1);
                break;
            case "other":
                PhotonNetwork.InstantiateAsOther(w[1], new Vector3(F(w[2]), 0, F(w[3])), Quaternion.identity);
                break;
            case "leave":
                PhotonNetwork.LeaveRoom();
                break;
            case "wait":
                Run(F(w[1]));
                return;
            case "show":
                Show(rest);
                break;
            default:
                Console.WriteLine("unknown event: " + line);
                return;
        }
        Engine.Frame();
    }

    /// <summary>Script.Method args: on this client's own object where there are several.</summary>
    static void Call(string target, string[] args)
    {
        string[] parts = target.Split('.');
        var script = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(c => c.GetType().Name == parts[0])
            .OrderBy(c => c.GetComponent<PhotonView>()?.IsMine == true ? 0 : 1).FirstOrDefault();
        if (script == null)
        {
            Console.WriteLine("no " + parts[0]);
            return;
        }
        MethodInfo m = script.GetType().GetMethod(parts[1]);
        try
        {
            m.Invoke(script, m.GetParameters().Select((p, i) => Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
        }
        catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
    }

    /// <summary>What the screen would show: the object's place and its scripts' public fields.</summary>
    static void Show(string name)
    {
        if (name == "AudioListener") Console.WriteLine("AudioListener volume=" + AudioListener.volume);
        foreach (var g in Engine.Objects.Where(g => g.name == name || g.name == name + "(Clone)"))
        {
            var t = g.transform;
            Console.WriteLine($"{g.name}{(g.activeInHierarchy ? "" : " (inactive)")} at {t.position} turned {t.rotation.eulerAngles}{(t.parent == null ? "" : " in " + t.parent.gameObject.name)}");
            foreach (var c in g.GetComponents<Component>())
            {
                var members = c.GetType().GetMembers(BindingFlags.Public | BindingFlags.Instance)
                    .Where(m => m is FieldInfo || m is PropertyInfo p && p.GetIndexParameters().Length == 0)
                    .Where(m => m.DeclaringType.IsSubclassOf(typeof(Component)) && m.DeclaringType != typeof(Transform) && m.DeclaringType != typeof(Behaviour))
                    .Select(m => m.Name + "=" + Text(m is FieldInfo f ? f.GetValue(c) : ((PropertyInfo)m).GetValue(c)));
                if (c is not Transform) Console.WriteLine($"  {c.GetType().Name}: {string.Join(", ", members)}");
            }
        }
    }

    static string Text(object v) => v switch
    {
        null => "null",
        GameObject g => g == null ? "null" : g.activeInHierarchy ? g.name : g.name + " (inactive)",
        Component c => c == null ? "null" : c.gameObject.name,
        UnityEngine.Object o => o == null ? "null" : o.name,
        string s => s,
        IEnumerable e => "[" + string.Join(", ", e.Cast<object>().Select(Text)) + "]",
        IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
        _ => v.ToString(),
    };
}
