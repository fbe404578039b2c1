/*
 * Keeps a stack of screen names with argument tables and loads scenes as screens are pushed and
 * popped. ScreenAwake registers a UiScreen as the top screen, fades its root group in and returns
 * the top entry's arguments. Its first call also creates the global objects and a helper component
 * that runs the loading coroutines. Push and pop change the stack first; LoadScreen then runs
 * LoadLevelCoroutine when the old or the new screen is standalone, and LoadScreenCoroutine
 * otherwise. For non-standalone screens, a shared backdrop level is loaded additively once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using com.belvaro;
using DG.Tweening;

public class UiNavManager : ScriptableObject
{
    private class NavStackItem
    {
        public string name;
        public Hashtable args;

        public NavStackItem(string name, Hashtable arg)
        {
            this.name = name;
            args = arg;
        }
    }

    /// <summary>
    /// Runtime state only; NonSerialized keeps it out of the saved asset.
    /// </summary>
    [NonSerialized]
    private List<NavStackItem> mStack = new List<NavStackItem>();

    public string[] StandaloneLevels;
    public GameObject[] globals;
    public float fadeInTime = 1f;
    public float fadeOutTime = 1f;

    [NonSerialized]
    private UiScreen mTopScreen;

    [NonSerialized]
    private NavStackItem mOldTop = null;
    
    [NonSerialized]
    private volatile bool mInitialized = false;

    public string backdropLevel;
    [NonSerialized]
    public volatile bool backdropLoaded = false;
    

    public GameObject fadeInPrefab;
    public GameObject fadeOutPrefab;

    [NonSerialized]
    public volatile UiNavManagerHelper helper;

    private void PushStack(NavStackItem screen)
    {
        mStack.Add(screen);
    }

    private NavStackItem TopStack
    {
        get
        {
            if(mStack.Count == 0) 
            	return null;
            return mStack[mStack.Count-1];
        }
    }

    private void PopStack()
    {
        mStack.RemoveAt(mStack.Count-1);
    }

    public int ScreensInStack
    {
        get { return mStack.Count; }
    }

    public bool IsStandalone(string screen)
    {
        foreach(string s in StandaloneLevels)
        {
            if(s.ToLower() == screen.ToLower())
                return true;
        }
        return false;
    }

    public Hashtable ScreenAwake(UiScreen screen, Hashtable defaultArgs = null)
    {
        string topName;
        
		// Before any stack entry exists, the loaded scene's name stands in as the top screen's
		// name.
		if(TopStack == null) {
			topName = Application.loadedLevelName;
		}
		else {
			topName = TopStack.name;
		}

        Debug.Log("ScreenAwake " + topName);
        
        if(!mInitialized)
        {
            Debug.Log("Initializing Globals");
            foreach(GameObject g in globals)
            {
                DontDestroyOnLoad(GameObject.Instantiate(g));
            }

            var hgo = new GameObject("UiNavManagerHelper");
            helper = hgo.AddComponent<UiNavManagerHelper>();
            helper.navManager = this;
            mInitialized = true;
        }

        Telemetry.Instance.Submit("screen", "screen", topName);

        if(!IsStandalone(topName))
        {
            // backdropLoaded stays true afterwards, so the backdrop loads once, just after a fader
            // is started.
            if(!backdropLoaded)
            {
                IScreenFader fi = GameObject.Instantiate(fadeInPrefab).GetComponent<IScreenFader>();
                fi.StartFader();
                Application.LoadLevelAdditive(backdropLevel);
                backdropLoaded = true;
            }
        }
        
        var cg = screen.rootGroup;
        if(cg != null) {
            cg.alpha = 0f;
            DOTween.To(()=>cg.alpha, x => cg.alpha = x, 1f, fadeInTime);
        }

        mTopScreen = screen;
        // LoadScreen treats mOldTop as the screen being left, so it is taken here, before the next
        // push or pop changes the stack.
        mOldTop = TopStack;
        // If the game started without a push, the stack is seeded with the current scene, which is
        // then the top that the next move leaves.
        if(mStack.Count == 0) {
            PushStack(new NavStackItem(Application.loadedLevelName, defaultArgs));
            mOldTop = TopStack;
        }
        else {
            // Arguments given at push time win; defaultArgs fill only an entry that has none, such
            // as one made by ResetNav.
            if(TopStack.args == null) {
                TopStack.args = defaultArgs;
            }
        }

        return TopStack.args;
    }

    private void LoadScreen(string newname)
    {
        // A move from a standalone level to a normal screen, or the reverse, takes the level
        // coroutine; a move between two normal screens swaps mTopScreen through the screen
        // coroutine.
        bool topIsStandalone = mOldTop != null ? IsStandalone(mOldTop.name) : false;
        if(topIsStandalone || IsStandalone(newname))
        {
            Debug.Log("Loading new level " + newname + " topIsStanadlone=" + topIsStandalone + " mTopScreen=" + mTopScreen);
            helper.StartCoroutine(helper.LoadLevelCoroutine(newname));
        }
        else
        {
            helper.StartCoroutine(helper.LoadScreenCoroutine(mTopScreen, newname));
        }
    }

    public void PushScreen(string name)
    {
        PushScreen(name, new Hashtable());
    }

    public void PushScreen(string newname, Hashtable args)
    {
        PushStack(new NavStackItem(newname, args));
        LoadScreen(newname);
    }

    public void PopScreen()
    {
        PopScreen(1);
    }
    
    public void PopScreen(int count)
    {
        // At least one entry must remain: with 3 screens, PopScreen(2) works and PopScreen(3) only
        // logs a warning.
        if(mStack.Count <= count) {
            Debug.LogWarning("Not enough screens to pop");
            return;
        }
        for(int i = 0; i < count; i++) {
            PopStack();
        }
        
        LoadScreen(TopStack.name);
    }
    
    public void PopAndPushScreen(string name, Hashtable args, int count = 1)
    {
        // This may empty the stack, since a push follows, and it throws rather than warning when
        // entries are too few.
        if(mStack.Count < count) {
            throw new UnityException("Not enough screens to pop");
        }
        
        for(int i = 0; i < count; i++) {
            PopStack();
        }
        
        PushScreen(name, args);
    }

    public void SetArgs(string name, Hashtable newargs)
    {
        // Only the top entry's arguments can be replaced, and its exact name must be given; case
        // matters here.
        if(name != TopStack.name)
        {
            throw new UnityException("Screen name mismatch stack="+TopStack.name+" given="+name);
        }

        TopStack.args = newargs;
    }
    
    /// <summary>
    /// Replaces the stack without loading anything; each new entry has null arguments until
    /// ScreenAwake gives the top one its defaults.
    /// </summary>
    public void ResetNav(string[] names)
    {
        mStack.Clear();
        for(int i = 0; i < names.Length; i++)
        {
            PushStack(new NavStackItem(names[i], null));
        }
    }
}
