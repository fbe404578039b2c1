/*
 * Tests the in-game console on objects built by hand: opening on its key, echoing log output in
 * colour, closing after a command, and splitting typed lines into commands matched by name and
 * passed on to every ConsoleInput listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ConsoleTests : EngineTest
{
    [Fact]
    public void TheConsoleOpensOnItsKeyShowsLogsAndSendsCommandsToEveryConsoleInput()
    {
        // Both objects start inactive so every field is assigned before the components are enabled
        // and start running.
        var go = new GameObject("console");
        go.SetActive(false);
        var canvas = new GameObject("canvas");
        canvas.SetActive(false);
        var console = go.AddComponent<Console>();
        console.inputKey = KeyCode.BackQuote;
        console.canvasRoot = canvas;
        console.text = canvas.AddComponent<Text>();
        console.input = canvas.AddComponent<InputField>();
        console.scrollRect = canvas.AddComponent<ScrollRect>();
        var input = go.AddComponent<ConsoleInput>();
        var lines = new List<string>();
        input.onInput.AddListener(lines.Add);
        go.SetActive(true);

        EngineHost.PressKey(KeyCode.BackQuote);
        EngineHost.Frame();
        Assert.True(canvas.activeSelf);
        Debug.LogError("boom");
        // An error is appended wrapped in a red colour tag and followed by a newline.
        Assert.EndsWith("<color=#FF0000FF>boom</color>\n", console.text.text);

        // A blank line is ignored and keeps the console open; a real command reaches the listener
        // and closes it.
        console.ConsoleInput("   ");
        Assert.True(canvas.activeSelf);
        console.ConsoleInput("heal");
        Assert.Equal(new[] { "heal" }, lines);
        Assert.False(canvas.activeSelf);
    }

    [Fact]
    public void EachLineReachesTheFirstCommandOfItsNameWithTheRestAsArgument()
    {
        var input = new GameObject("console").AddComponent<ConsoleInput>();
        var calls = new List<string>();
        var give = new ConsoleCommand { Command = "Give", OnCommand = new ConsoleCommand.ConsoleInputEvent() };
        give.OnCommand.AddListener(arg => calls.Add("give:" + arg));
        var give2 = new ConsoleCommand { Command = "give", OnCommand = new ConsoleCommand.ConsoleInputEvent() };
        give2.OnCommand.AddListener(arg => calls.Add("second give"));
        var heal = new ConsoleCommand { Command = "heal", OnCommand = new ConsoleCommand.ConsoleInputEvent() };
        heal.OnCommand.AddListener(arg => calls.Add("heal:" + (arg ?? "null")));
        input.commands = new[] { give, give2, heal };
        var lines = new List<string>();
        input.onInput.AddListener(lines.Add);

        // The line is split on semicolons and trimmed; the first word matches the first command of
        // that name regardless of case, so give2 never runs; a command with nothing after it gets
        // null, and unknown words are only passed on as lines.
        input.OnConsoleInput("GIVE gold 5; heal;unknown x");

        Assert.Equal(new[] { "give:gold 5", "heal:null" }, calls);
        Assert.Equal(new[] { "GIVE gold 5", "heal", "unknown x" }, lines);
    }
}
