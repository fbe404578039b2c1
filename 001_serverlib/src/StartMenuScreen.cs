using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of the menu screens. A screen is the GameObject that holds it, with its widgets under it;
/// GuiNavManager makes and removes screens. The screen's buttons send LoadMenu (with the screen
/// name as the parameter) or GoBack to it. The base class serves as it is for a plain menu.
/// </summary>
public class StartMenuScreen : MonoBehaviour
{
    /// <summary>
    /// When set, going back goes to this menu in place of this screen rather than back down the
    /// navigation stack.
    /// </summary>
    public string BackMenu;

    /// <summary>
    /// Tag of the scene's backdrop object, for screens that set the backdrop.
    /// </summary>
    public string backdropFindTag = "Backdrop";

    /// <summary>
    /// The screen fades in.
    /// </summary>
    public virtual void Start()
    {
        if (GetComponent<GuiElementFader>() == null)
        {
            gameObject.AddComponent<GuiElementFader>();
        }
    }

    /// <summary>
    /// The back key (Escape, which is Android's back button) goes back, unless a message box is
    /// open or the screen is fading out. It is sent as a message so a screen's own GoBack runs.
    /// </summary>
    public virtual void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && !MsgBoxScript.IsShowing && !IsFadingOut)
        {
            SendMessage("GoBack");
        }
    }

    /// <summary>
    /// Shows the named screen on top of this one. An id with a prefix ("l:", "s:", "b:", "m:") goes
    /// to GuiNavManager as it is.
    /// </summary>
    public void LoadMenu(string menu)
    {
        GuiNavManager.Instance.Go(menu.Length > 1 && menu[1] == ':' ? menu : "s:" + menu);
    }

    /// <summary>
    /// Starts a campaign level, with the gambits chosen for it, and loads the board. A tutorial
    /// level first shows its cutscene, whose Begin starts it.
    /// </summary>
    public void LoadLevel(string level)
    {
        if (level.StartsWith("levels/tutorial"))
        {
            CutsceneScript.InitLevel = level;
            GuiNavManager.Instance.Go("l:Cutscene");
            return;
        }
        Hashtable args = InitArgs.Get(typeof(AppUi), true);
        var info = new SinglePlayerNewGameInfo();
        if (args != null && args["importedGambits"] is List<string>)
        {
            info.importedGambits = (List<string>)args["importedGambits"];
        }
        AppUi.StartNewSinglePlayerLevel(level, info);
        GuiNavManager.Instance.Go("l:gameboard");
    }

    public virtual void GoBack()
    {
        if (string.IsNullOrEmpty(BackMenu))
        {
            GuiNavManager.Instance.GoBack();
        }
        else
        {
            GuiNavManager.Instance.PopNoGo();
            LoadMenu(BackMenu);
        }
    }

    /// <summary>
    /// Fades this screen out and then destroys it; navigation leaves it to go by itself. Its
    /// widgets take no input meanwhile.
    /// </summary>
    public void FadeOut()
    {
        GuiElementFader fader = GetComponent<GuiElementFader>();
        if (fader == null)
        {
            fader = gameObject.AddComponent<GuiElementFader>();
        }
        fader.fadeIn = false;
    }

    bool IsFadingOut
    {
        get
        {
            GuiElementFader fader = GetComponent<GuiElementFader>();
            return fader != null && !fader.fadeIn;
        }
    }
}
