using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ConsoleInputTests : EngineTest
{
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

        input.OnConsoleInput("GIVE gold 5; heal;unknown x");

        Assert.Equal(new[] { "give:gold 5", "heal:null" }, calls);
        Assert.Equal(new[] { "GIVE gold 5", "heal", "unknown x" }, lines);
    }
}
