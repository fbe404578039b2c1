/*
 * Gathers named arguments into one Hashtable and passes it to a UiNavManager when pushing a
 * screen. SetString and SetInt store under SetArgName, so that name must be set first. The same
 * table goes with every push, so values set earlier stay in it.
 */
using UnityEngine;
using System.Collections;
using com.belvaro;

public class PushScreenHelper : MonoBehaviour {
    public UiNavManager navManager;
    public string nextScreen;
    public string NextScreen { get { return nextScreen; } set { nextScreen = value; } }

    private string mSetArgName;
    public string SetArgName { get { return mSetArgName; } set { mSetArgName = value; } }

    Hashtable args = new Hashtable();

    public void SetString(string v)
    {
        args[SetArgName] = v;
    }

    public void SetInt(int v)
    {
        args[SetArgName] = v;
    }

    public void SetStringArg(string arg, string v)
    {
        args[arg] = v;
    }

    public void SetIntArg(string arg, int v)
    {
        args[arg] = v;
    }

    public void PushScreen()
    {
        navManager.PushScreen(nextScreen, args);
    }

    public void PushScreen(string screen)
    {
        navManager.PushScreen(screen, args);
    }
}
