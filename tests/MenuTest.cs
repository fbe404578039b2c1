using UnityEngine;

// A test of the program as it starts: the bundles, then the main menu and its screens.
public abstract class MenuTest : BoardTest
{
    protected MenuTest()
    {
        MenuScenes.Register();
        EngineHost.Scenes["gameboard"] = BoardScene.Build;
    }

    protected void StartProgram()
    {
        AppUi.Reset();
        if (GameObject.Find("GuiNavManager") != null) Object.Destroy(GameObject.Find("GuiNavManager"));
        EngineHost.LoadScene("LoadBundle");
        Program.Settle();
    }

    protected void Type(string field, string text)
    {
        Program.Type(field + " " + text);
        Program.Settle();
    }
}
