using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menus' navigation stack. Ids: "l:scene" loads that scene in place of everything; "s:screen"
/// shows a screen, which is a scene of that name loaded additively in place of the screen on show
/// (every active StartMenuScreen's GameObject that is not fading out is destroyed first), so each
/// visit makes the screen anew; "b:" goes back one entry and "b:N" back N; "m:text" shows a message
/// box. An id without a prefix is a screen. Each screen entry keeps the scene it was shown in: going
/// back to it from another scene loads that scene first and then the screen. Going back to a scene
/// entry loads the scene again. The first navigation puts the scene it starts from at the bottom.
/// </summary>
public class GuiNavManager : MonoBehaviour
{
    class NavEntry
    {
        public string id;
        public string scene;

        public NavEntry(string id, string scene)
        {
            this.id = id;
            this.scene = scene;
        }
    }

    static GuiNavManager mInstance;

    List<NavEntry> mStack = new List<NavEntry>();

    // A scene this manager has asked to load, and the screen to show once it has loaded.
    string mPendingScene;
    string mPendingScreen;

    public static GuiNavManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = FindObjectOfType<GuiNavManager>();
                if (mInstance == null)
                {
                    mInstance = new GameObject("GuiNavManager").AddComponent<GuiNavManager>();
                }
                DontDestroyOnLoad(mInstance.gameObject);
            }
            return mInstance;
        }
    }

    public void Go(string id)
    {
        if (string.IsNullOrEmpty(id))
        {
            Debug.LogWarning("GuiNavManager: empty id");
            return;
        }

        if (id.StartsWith("b:"))
        {
            GoBackBy(id.Length > 2 ? System.Convert.ToInt32(id.Substring(2)) : 1);
            return;
        }

        if (id.StartsWith("m:"))
        {
            MsgBoxScript.Show(id.Substring(2));
            return;
        }

        if (!id.StartsWith("l:") && !id.StartsWith("s:"))
        {
            id = "s:" + id;
        }

        if (mStack.Count == 0)
        {
            mStack.Add(new NavEntry("l:" + SceneNow, SceneNow));
        }

        // A screen is shown in the scene of the entry below it.
        string scene = id.StartsWith("l:") ? id.Substring(2) : mStack[mStack.Count - 1].scene;
        NavEntry entry = new NavEntry(id, scene);
        mStack.Add(entry);
        Open(entry);
    }

    public void GoBack()
    {
        GoBackBy(1);
    }

    /// <summary>
    /// Removes n entries and goes to the one then on top. The bottom entry always stays.
    /// </summary>
    public void GoBackBy(int n)
    {
        if (mStack.Count <= 1)
        {
            Debug.LogWarning("GuiNavManager: nothing to go back to");
            return;
        }

        n = Mathf.Clamp(n, 1, mStack.Count - 1);
        mStack.RemoveRange(mStack.Count - n, n);
        Open(mStack[mStack.Count - 1]);
    }

    /// <summary>
    /// Removes the top entry without going anywhere: the screen on show stays until the next Go.
    /// </summary>
    public void PopNoGo()
    {
        if (mStack.Count > 0)
        {
            mStack.RemoveAt(mStack.Count - 1);
        }
    }

    /// <summary>
    /// Empties the stack down to its bottom scene entry, then goes to id.
    /// </summary>
    public void ResetNav(string id)
    {
        NavEntry bottom = mStack.Count > 0 && mStack[0].id.StartsWith("l:") ? mStack[0] : null;
        mStack.Clear();
        if (bottom != null)
        {
            mStack.Add(bottom);
        }
        Go(id);
    }

    // The scene in place once the load this manager asked for is done.
    string SceneNow
    {
        get { return mPendingScene != null ? mPendingScene : Application.loadedLevelName; }
    }

    void Open(NavEntry entry)
    {
        string screen = entry.id.StartsWith("s:") ? entry.id.Substring(2) : null;

        if (screen == null || entry.scene != SceneNow)
        {
            mPendingScene = entry.scene;
            mPendingScreen = screen;
            Application.LoadLevel(entry.scene);
        }
        else if (mPendingScene != null)
        {
            // The scene is still loading: the screen follows it.
            mPendingScreen = screen;
        }
        else
        {
            ShowScreen(screen);
        }
    }

    void ShowScreen(string screen)
    {
        foreach (StartMenuScreen shown in FindObjectsOfType<StartMenuScreen>())
        {
            GuiElementFader fader = shown.GetComponent<GuiElementFader>();
            if (fader == null || fader.fadeIn)
            {
                Destroy(shown.gameObject);
            }
        }

        Application.LoadLevelAdditive(screen);
    }

    void OnLevelWasLoaded(int level)
    {
        if (mPendingScene == null)
        {
            return;
        }

        string scene = mPendingScene;
        string screen = mPendingScreen;
        mPendingScene = null;
        mPendingScreen = null;

        // The scene's own screen gives way to the one asked for.
        if (screen != null && Application.loadedLevelName == scene)
        {
            ShowScreen(screen);
        }
    }
}
