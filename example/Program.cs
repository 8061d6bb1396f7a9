/*
 * Does the host's part that Unity plays for the game: loads the boot objects from Boot.prefab, runs
 * frames, and prints what a screen would show (the active views and their active texts) whenever
 * it changes. Each stdin line is the player's input, taken once the screen has settled:
 *   click LABEL   presses the visible button or toggle with that label
 *   key NAME      presses a key (a UnityEngine.KeyCode name) for one frame
 *   type TEXT     types into the visible input field
 * At the end of stdin it exits.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class Program
{
    public static void Main()
    {
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        UnityEngine.Object.Instantiate(Resources.Load<GameObject>("Boot"));
        string shown = null, printed = null;
        int settled = 0;
        while (true)
        {
            Engine.Frame();
            Thread.Sleep(10);
            string screen = Screen();
            settled = screen == shown ? settled + 1 : 0;
            shown = screen;
            // The screen is printed once it has held for a few frames, past the views' priming.
            if (settled == 5 && screen != printed)
                Console.WriteLine(printed = screen);
            if (settled < 30)
                continue;
            if (lines.TryTake(out string input))
            {
                if (input.Trim().Length == 0)
                    continue;
                Console.WriteLine("> " + input);
                Act(input);
            }
            else if (lines.IsCompleted)
                return;
        }
    }

    private static string Screen()
    {
        StringBuilder sb = new StringBuilder("=== screen ===\n");
        foreach (GameObject root in Engine.roots)
        {
            foreach (Text text in root.GetComponentsInChildren<Text>())
            {
                if (text.text.Length == 0)
                    continue;
                BaseView view = ViewOf(text.transform);
                sb.Append(view != null ? "[" + view.GetType().Name + "] " : "[" + root.name + "] ").Append(text.text).Append('\n');
            }
        }
        return sb.ToString();
    }

    private static BaseView ViewOf(Transform t)
    {
        for (; t != null; t = t.parent)
        {
            if (t.GetComponent<BaseView>() is BaseView view)
                return view;
        }
        return null;
    }

    private static void Act(string input)
    {
        string[] parts = input.Split(' ', 2);
        string arg = parts.Length > 1 ? parts[1] : string.Empty;
        if (parts[0] == "click")
        {
            IPointerClickHandler target = Visible<Selectable>().Where(s => s is IPointerClickHandler)
                .FirstOrDefault(s => s.GetComponentsInChildren<Text>().Any(t => t.text.Equals(arg, StringComparison.OrdinalIgnoreCase))) as IPointerClickHandler;
            if (target == null)
                Console.WriteLine("No visible button labelled " + arg);
            else
                target.OnPointerClick(new PointerEventData(null));
        }
        else if (parts[0] == "key" && Enum.TryParse(arg, true, out KeyCode key))
            Input.Press(key);
        else if (parts[0] == "type" && Visible<InputField>().FirstOrDefault() is InputField field)
            field.text = arg;
        else
            Console.WriteLine("Unknown input: " + input);
    }

    private static T[] Visible<T>()
    {
        return Engine.roots.SelectMany(r => r.GetComponentsInChildren<T>()).ToArray();
    }
}
