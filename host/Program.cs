// The host: it does the engine's part. It builds the scene that is loaded, runs the frames, and
// reads typed lines as input:
//   click NAME        a click on the object, card or GUI button of that name
//   type FIELD TEXT   types TEXT into the text field FIELD (the object's name)
//   key KEY           a key press (a Unity KeyCode name, e.g. Escape, BackQuote)
//   send OBJECT METHOD [ARG]   what a scene's button would send to OBJECT
//   wait SECONDS      lets the game run
//   look              prints what the last frame drew, the counters, the piles and the messages
//   quit
// Usage: dotnet run --project host                  the program's start: bundles, then the menu
//        dotnet run --project host -- gameboard [easy|medium|hard|passandplay NAME1 NAME2]
// (the board alone: with no choice it resumes the saved game, or starts one against the Easy AI)
//        dotnet run --project host -- LibraryHome     the example of the common UI library
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class Program
{
    static readonly List<string> messages = new List<string>();

    static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "LoadBundle";
        EngineHost.Scenes["gameboard"] = BoardScene.Build;
        MenuScenes.Register();
        if (!EngineHost.Scenes.ContainsKey(scene))
        {
            System.Console.Error.WriteLine("unknown scene " + scene);
            return 2;
        }
        Application.logMessageReceived += (text, trace, type) =>
        {
            if (text.StartsWith("[score flash] ")) messages.Add(text.Substring(14));
        };
        if (scene == "gameboard" && args.Length > 1)
            StartBoard(args.Skip(1).ToArray());
        EngineHost.LoadScene(scene);
        Settle();
        System.Console.WriteLine("ready: type look, click NAME, key KEY, send OBJECT METHOD [ARG], wait SECONDS, quit");
        string line;
        while ((line = System.Console.ReadLine()) != null && !Application.Quitting)
        {
            line = line.Trim();
            if (line.Length == 0) continue;
            string[] parts = line.Split(new[] { ' ' }, 2);
            string arg = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "quit": Application.Quit(); return 0;
                case "look": Look(); continue;
                case "click": Click(arg); break;
                case "type": Type(arg); break;
                case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "send": Send(arg); break;
                case "wait": Wait(float.Parse(arg)); break;
                default: System.Console.WriteLine("unknown command: " + parts[0]); continue;
            }
            Settle();
            PrintMessages();
        }
        return 0;
    }

    // What the menu before the board would have chosen.
    public static void StartBoard(string[] choice)
    {
        switch (choice[0].ToLowerInvariant())
        {
            case "easy": AppUi.StartNewVsAi(new InitGamePlayerInfo("Easy AI", "Viper", "Easy"), new SelectedExpansions()); break;
            case "medium": AppUi.StartNewVsAi(new InitGamePlayerInfo("Medium AI", "Corvette", "Medium"), new SelectedExpansions()); break;
            case "hard": AppUi.StartNewVsAi(new InitGamePlayerInfo("Hard AI", "Brain World", "Hard"), new SelectedExpansions()); break;
            case "passandplay": AppUi.SetStartup(new BattleboardPassAndPlayHandler(choice[1], choice[2], new SelectedExpansions())); break;
            default: throw new ArgumentException("unknown board start " + choice[0]);
        }
    }

    // Runs frames until the program waits for a person: in the menus, no loading and no fading;
    // on the board, nothing animating and no computer turn.
    public static void Settle()
    {
        EngineHost.RunFrames(2);
        string shown = null;
        EngineHost.RunUntil(() =>
        {
            // The loading screen's progress is printed as it changes.
            string now = string.Join(" | ", EngineHost.Drawn);
            if (Application.loadedLevelName == "LoadBundle" && now != shown && now.Length > 0) System.Console.WriteLine(shown = now);
            return Application.loadedLevelName != "LoadBundle" && UnityEngine.Object.FindObjectOfType<GuiElementFader>() == null
                && UnityEngine.Object.FindObjectOfType<SMTransition>() == null;
        }, 3000);
        AppUi ui = AppUi.Find();
        if (ui == null || ui.game == null)
        {
            EngineHost.RunFrames(2);
            return;
        }
        EngineHost.RunUntil(() => ui.game.IsEnded && !ui.IsAnimating()
            || !ui.IsAnimating() && !(ui.TopInputHandler is NullInputHandler), 20000);
        EngineHost.RunFrames(2);
    }

    static void PrintMessages()
    {
        foreach (string m in messages) System.Console.WriteLine("message: " + m);
        messages.Clear();
    }

    static IEnumerable<GameCard> AllCards(GameState g) =>
        g.players.SelectMany(p => p.hand.Concat(p.played).Concat(p.mPermanents).Concat(p.discard))
            .Concat(g.CenterRowCardList).Concat(g.explorerRow);

    public static void Click(string name)
    {
        // A GUI button drawn in the last frame is clicked by its text.
        if (EngineHost.Drawn.Contains("[" + name + "]"))
        {
            EngineHost.Click(name);
            return;
        }
        GameObject go = GameObject.Find(name);
        AppUi ui = AppUi.Find();
        if (go == null && ui != null && ui.game != null)
        {
            // A card may be named by its card name: the first one in sight.
            GamePlayer me = ui.game.localPlayer;
            var order = me.hand.Concat(ui.game.CenterRowCardList).Concat(ui.game.explorerRow)
                .Concat(me.played).Concat(me.mPermanents).Concat(ui.game.remotePlayer.mPermanents).Concat(AllCards(ui.game));
            go = order.FirstOrDefault(c => c.def.name == name && c.gameObject != null)?.gameObject;
        }
        // A UI control may be named by its caption.
        if (go == null)
            go = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>()
                .FirstOrDefault(t => t.text == name && t.GetComponent<UnityEngine.UI.Selectable>() != null)?.gameObject;
        // A GUI button is clicked where it is drawn, by its text; other objects by a mouse click.
        GuiButton button = go == null ? null : go.GetComponent<GuiButton>();
        if (go != null && go.activeInHierarchy && button == null)
            EngineHost.ClickObject(go);
        else
            EngineHost.Click(button != null ? button.text : name);
    }

    // Frames run at their pace in real time, so that the servers' replies come in meanwhile.
    static void Wait(float seconds)
    {
        for (int i = 0; i < seconds / EngineHost.FrameTime; i++)
        {
            EngineHost.RunFrames(1);
            System.Threading.Thread.Sleep((int)(EngineHost.FrameTime * 1000));
        }
    }

    public static void Type(string arg)
    {
        string[] p = arg.Split(new[] { ' ' }, 2);
        GameObject go = GameObject.Find(p[0]);
        GuiElement field = go == null ? null : go.GetComponent<GuiElement>();
        if (field == null) System.Console.WriteLine("no text field " + p[0]);
        else EngineHost.TypeInto(field, p.Length > 1 ? p[1] : "");
    }

    static void Send(string arg)
    {
        string[] p = arg.Split(new[] { ' ' }, 3);
        GameObject go = p.Length > 1 ? GameObject.Find(p[0]) : null;
        if (go == null)
        {
            System.Console.WriteLine("no object " + p[0]);
            return;
        }
        if (p.Length < 3)
        {
            go.SendMessage(p[1]);
            return;
        }
        // The argument is given as text and goes as what the receiving method takes.
        var method = go.GetComponents<MonoBehaviour>().SelectMany(m => m.GetType().GetMethods(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic))
            .FirstOrDefault(m => m.Name == p[1] && m.GetParameters().Length == 1);
        go.SendMessage(p[1], method == null ? p[2] : Convert.ChangeType(p[2], method.GetParameters()[0].ParameterType, System.Globalization.CultureInfo.InvariantCulture));
    }

    static string Cards(IEnumerable<GameCard> cards) =>
        string.Join(", ", cards.Where(c => c != null).Select(c => CardScript.Get(c) != null && CardScript.Get(c).Hidden ? "(hidden)" : c.def.name + "(" + c.CardId + ")"));

    static void Look()
    {
        System.Console.WriteLine("drawn: " + string.Join(" | ", EngineHost.Drawn.Distinct()));
        var texts = UnityEngine.Object.FindObjectsOfType<UnityEngine.UI.Text>().Where(t => t.isActiveAndEnabled && !string.IsNullOrEmpty(t.text));
        if (texts.Any()) System.Console.WriteLine("texts: " + string.Join(" | ", texts.Select(t => t.text)));
        AppUi ui = AppUi.Find();
        if (ui != null && ui.game != null)
        {
            GameState g = ui.game;
            System.Console.WriteLine($"turn {g.Turn}: {g.currentPlayer.name} to play; trade {ui.tradeCounter.text} combat {ui.combatCounter.text}"
                + (g.IsEnded ? "; game over, winner " + g.Winner.name : ""));
            foreach (GamePlayer p in new[] { g.localPlayer, g.remotePlayer })
            {
                bool mine = p == g.localPlayer;
                System.Console.WriteLine($"{p.name}: authority {p.authority}, deck {p.deck.Count}, discard {p.discard.Count}");
                System.Console.WriteLine("  hand: " + (mine ? Cards(p.hand) : p.hand.Count + " cards"));
                System.Console.WriteLine("  played: " + Cards(p.played));
                System.Console.WriteLine("  bases: " + Cards(p.mPermanents));
            }
            System.Console.WriteLine("trade row: " + Cards(g.centerRow) + "; explorers: " + g.explorerRow.Count + "; trade deck " + g.mainDeck.Count);
        }
        PrintMessages();
    }
}
