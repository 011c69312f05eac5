// The host's loop, Unity's part: runs the frames and delivers taps, drags, clicks and keys read from standard input.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Host
{
    /// <summary>
    /// Every frame advances time by this fixed step, so a run does not depend on wall-clock speed.
    /// </summary>
    public const float FRAME = 1f / 30;

    static void Main()
    {
        Start();
        string line;
        // Reads commands until input ends; when it ends without a quit, the extra quit below still
        // sends OnApplicationQuit to the scripts.
        while ((line = Console.ReadLine()) != null)
            if (!Run(line))
                return;
        Run("quit");
    }

    // Loads the scene and runs its first frame.
    public static void Start()
    {
        Scene.Build();
        Engine.Step(FRAME);
    }

    // Runs one command, then a frame; false once the game has quit.
    public static bool Run(string line)
    {
        // Text after a '#' is dropped and spaces split the rest, so a blank or comment-only line
        // runs no frame.
        var words = line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0)
            return true;
        switch (words[0])
        {
            case "wait":
                // The bound is parsed anew on each pass. "wait 1" runs about 30 frames, or one
                // more if the float sum stays just under 1. No extra frame follows.
                for (float t = 0; t < float.Parse(words[1]); t += FRAME)
                    Engine.Step(FRAME);
                return true;
            case "tap":
                var tapped = Character(words[1]).gameObject;
                // Press and release go out with no frame between them.
                tapped.SendMessage("OnPress", true);
                tapped.SendMessage("OnPress", false);
                break;
            case "drag":
                var dragged = Character(words[1]);
                var target = Character(words[2]);
                dragged.gameObject.SendMessage("OnPress", true);
                // The offset from the dragged character to the target, in local units with z
                // dropped: from (0,0) to (200,-100) it sends (200,-100).
                dragged.gameObject.SendMessage("OnDrag", (Vector2)(target.transform.localPosition - dragged.transform.localPosition));
                dragged.gameObject.SendMessage("OnPress", false);
                break;
            case "click":
                Click(words[1], words[2], words.Skip(3).ToArray());
                break;
            case "key":
                // The name must match a KeyCode member exactly, or Enum.Parse throws; GetKeyUp
                // sees the key during the step that follows.
                Input.ReleaseKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
                break;
            // Prints the active HUD tree and each field character, with no frame run.
            case "show":
                Show(HUD.Instance().transform);
                foreach (var c in GameController.Instance().location)
                    Console.WriteLine("field: " + c.sprite.spriteName + " level " + c.level);
                return true;
            case "quit":
                Application.Quit();
                return false;
            default:
                Console.WriteLine("unknown command: " + line);
                return true;
        }
        Engine.Step(FRAME);
        return true;
    }

    static Character Character(string index)
    {
        // Indexes the field's character list; an index outside it throws.
        return GameController.Instance().location[int.Parse(index)];
    }

    // What a button does: calls the public method of a script on that object.
    static void Click(string objectName, string methodName, string[] args)
    {
        var go = GameObject.Find(objectName);
        // Takes the first MonoBehaviour with a public method of that name; a missing object or
        // method prints a line and clicks nothing.
        var script = go == null ? null : go.GetComponents<MonoBehaviour>().FirstOrDefault(s => s.GetType().GetMethod(methodName) != null);
        if (script == null)
        {
            Console.WriteLine("nothing to click: " + objectName + " " + methodName);
            return;
        }
        var method = script.GetType().GetMethod(methodName);
        var parameters = method.GetParameters();
        var values = new object[parameters.Length];
        for (int i = 0; i < parameters.Length; i++)
        {
            var type = parameters[i].ParameterType;
            // Each parameter takes the next word. A GameObject parameter is found by that name;
            // any other is converted, so "3" becomes 3 for an int.
            values[i] = type == typeof(GameObject) ? GameObject.Find(args[i]) : Convert.ChangeType(args[i], type);
        }
        try
        {
            method.Invoke(script, values);
        }
        catch (TargetInvocationException e)
        {
            // An exception thrown inside the method is logged, and the loop goes on.
            Debug.LogException(e.InnerException);
        }
    }

    static void Show(Transform t)
    {
        // Walks depth-first in child order and skips whole subtrees that are not active.
        if (!t.gameObject.activeInHierarchy)
            return;
        var label = t.GetComponent<UILabel>();
        if (label != null && !string.IsNullOrEmpty(label.text))
            Console.WriteLine(t.name + ": " + label.text);
        var sprite = t.GetComponent<UISprite>();
        if (sprite != null && sprite.enabled && !string.IsNullOrEmpty(sprite.spriteName))
            Console.WriteLine(t.name + " [" + sprite.spriteName + "]");
        for (int i = 0; i < t.childCount; i++)
            Show(t.GetChild(i));
    }
}
