/*
 * Checks framework pieces without booting the game: ProbabilityList lookups, LocalizationManager
 * file loading, and CommandParserUtility parsing, macros, name rules and history.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Filament.Console;
using Filament.Localization;
using Filament.Math;
using UnityEngine;
using Xunit;

public class FilamentTests : GameTest
{
    [Fact]
    public void ProbabilityListReadsByIndexAndName()
    {
        ProbabilityList list = new ProbabilityList();
        // The private _values field is filled by reflection, and both elements share the name war
        // so the name lookup shows which one wins.
        typeof(ProbabilityList).GetField("_values", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, new List<ProbabilityList.Element>
        {
            new ProbabilityList.Element { name = "war", probability = 0.25f },
            new ProbabilityList.Element { name = "war", probability = 0.5f },
        });
        Assert.Equal(0.5f, list.Get(1));
        // By name the first match is returned, 0.25; a missing name gives NaN rather than
        // throwing, and an index past the end throws.
        Assert.Equal(0.25f, list.Get("war"));
        Assert.True(float.IsNaN(list.Get("peace")));
        Assert.Throws<ArgumentOutOfRangeException>(() => list.Get(2));
    }

    [Fact]
    public void LanguageFileLoadsFirstOfDuplicatesAndRefusesReservedKey()
    {
        LocalizationManager manager = new GameObject("l").AddComponent<LocalizationManager>();
        Assert.False(manager.isInitialized);
        Assert.Null(manager.GetString("a"));
        // The inline file has a comment, a duplicate id a, the reserved id none and b. The first a
        // wins with a warning, none is refused with a warning, and only a and b remain, in file
        // order. Before the load the manager is uninitialized and returns null; after it, an
        // unknown key returns missingKey.
        manager.LoadFile(new TextAsset("<language><!-- c --><string id=\"a\">first</string><string id=\"a\">second</string><string id=\"none\">x</string><string id=\"b\">B</string></language>"));
        Assert.Equal("first", manager.GetString("a"));
        Assert.Equal(manager.missingKey, manager.GetString("c"));
        Assert.False(manager.HasKey("none"));
        Assert.Equal(new[] { "a", "b" }, manager.GetKeys());
        Assert.Contains("Warning: The key 'a' has duplicates!", logs);
        Assert.Contains("Warning: The key 'none' is a reserved keyword!", logs);
    }

    [Fact]
    public void ParserRunsBuiltInsAndMacros()
    {
        // With true as the second argument, HELP and echo match Echo regardless of case.
        CommandParserUtility parser = new CommandParserUtility(10, true);
        parser.SetCommand("Echo", "echo: says its arguments.", args => string.Join("|", args));
        Assert.Equal("help [command]: Get help with a command.", parser.ParseCommand("help"));
        Assert.Equal("echo: says its arguments.", parser.ParseCommand("HELP echo"));
        Assert.Equal("help\nlist\nmacro\necho\n", parser.ParseCommand("list"));
        // Arguments split on spaces except inside double quotes, which are dropped; list shows the
        // built-ins before added commands.
        Assert.Equal("say|hello world|now", parser.ParseCommand("echo say \"hello world\" now"));
        Assert.Equal("hi => echo one", parser.ParseCommand("macro hi echo one"));
        // A macro runs its stored text, so the extra argument two is ignored, and macro with only
        // a name returns its usage.
        Assert.Equal("one", parser.ParseCommand("hi two"));
        Assert.StartsWith("macro [name]", parser.ParseCommand("macro hi"));
        Assert.Equal("nope is not a valid command.", parser.ParseCommand("help nope"));
    }

    [Fact]
    public void ParserRefusesReservedAndUnknownNamesAndBoundsHistory()
    {
        CommandParserUtility parser = new CommandParserUtility(2);
        // Built-in names can be replaced neither by SetCommand nor by a macro, and with case
        // folding HELP still counts as reserved.
        Assert.Throws<Exception>(() => parser.SetCommand("list", "", args => ""));
        Assert.Throws<Exception>(() => parser.ParseCommand("macro help list"));
        CommandParserUtility ignoring = new CommandParserUtility(2, true);
        Assert.Throws<Exception>(() => ignoring.ParseCommand("macro HELP list"));
        ignoring.RemoveCommand("LIST");
        Assert.DoesNotContain("list", ignoring.Commands);
        // Without case folding, LIST is not found and throws KeyNotFoundException.
        Assert.Throws<KeyNotFoundException>(() => parser.ParseCommand("LIST"));
        parser.ParseCommand("list");
        // Three commands were parsed on this parser, including the two that threw; with room for
        // two, the oldest, the macro line, is gone.
        Assert.Equal(new[] { "list", "LIST" }, parser.history.ToArray());
        // Prefix search returns only the matching command names.
        Assert.Equal(new[] { "list" }, parser.FindCommandsStartWith("l"));
    }
}
