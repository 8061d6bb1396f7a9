/*
 * Boots the game, opens the developer console with the back-quote key and drives it by simulated
 * key presses, reading its output back as the texts under the ScrollRect's content. The
 * constructor checks that no input field exists before the toggle key, so each test starts with
 * the console freshly opened.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsoleTests : GameTest
{
    private InputField input;

    public ConsoleTests()
    {
        Boot();
        input = Object.FindObjectsOfType<InputField>().FirstOrDefault();
        Assert.Null(input);
        Press(KeyCode.BackQuote);
        input = Object.FindObjectOfType<InputField>();
    }

    private static void Press(KeyCode key)
    {
        // One frame after each press lets the console handle the key before the test looks at it.
        Input.Press(key);
        Frames(1);
    }

    private void Enter(string command)
    {
        input.text = command;
        Press(KeyCode.Return);
    }

    private static string[] Results()
    {
        // Returns the output entries in display order.
        return Object.FindObjectOfType<ScrollRect>().content.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
    }

    [Fact]
    public void ToggleKeyOpensAndClosesConsole()
    {
        Assert.NotNull(input);
        input.text = "half typed";
        Press(KeyCode.BackQuote);
        // Closing removes the input field from the scene; reopening gives an empty field, dropping
        // the half-typed text.
        Assert.Null(Object.FindObjectOfType<InputField>());
        Press(KeyCode.BackQuote);
        Assert.Equal("", input.text);
    }

    [Fact]
    public void TypedCommandsRunAndPrint()
    {
        Enter("help");
        Enter("macro ls list");
        // Macro names match regardless of case, so LS runs ls and prints the list, and a macro
        // naming itself is refused when run. Only the last six entries are compared because
        // earlier output may come before them.
        Enter("LS");
        Enter("nope");
        Enter("macro loop loop");
        Enter("loop");
        Assert.Equal(new[]
        {
            ">help\nhelp [command]: Get help with a command.",
            ">macro ls list\nls => list",
            ">LS\nhelp\nlist\nmacro\nls\n",
            "Error executing command! nope is not a valid command.",
            ">macro loop loop\nloop => loop",
            "Error executing command! The macro loop calls itself!",
        }, Results().Skip(Results().Length - 6));
        Assert.Equal("", input.text);
    }

    [Fact]
    public void ArrowsWalkHistoryAndTabCompletes()
    {
        Enter("list");
        Enter("help list");
        Press(KeyCode.UpArrow);
        Assert.Equal("help list", input.text);
        Press(KeyCode.UpArrow);
        // History stops at the oldest entry, and stepping down past the newest clears the field.
        Press(KeyCode.UpArrow);
        Assert.Equal("list", input.text);
        Press(KeyCode.DownArrow);
        Assert.Equal("help list", input.text);
        Press(KeyCode.DownArrow);
        Assert.Equal("", input.text);
        input.text = "ma";
        Press(KeyCode.Tab);
        Assert.Equal("macro", input.text);
        input.text = "";
        Enter("macro mac list");
        input.text = "ma";
        // Tab completes a single match in place; with two matches it prints them instead.
        Press(KeyCode.Tab);
        Assert.Equal("Matching commands:\nmacro\nmac", Results().Last());
    }

    [Fact]
    public void LogsPrintWhenTheirToggleIsOn()
    {
        // A plain log sent before LOGS is clicked is not expected in the output, while an error
        // from the same moment is; after the click, plain logs print in a "] Type: text" form.
        Debug.Log("quiet");
        Debug.LogError("loud");
        Click("LOGS");
        Debug.Log("heard");
        string[] results = Results();
        Assert.DoesNotContain(results, r => r.Contains("quiet"));
        Assert.Contains(results, r => r.Contains("] Error: loud"));
        Assert.Contains(results, r => r.Contains("] Log: heard"));
    }
}
