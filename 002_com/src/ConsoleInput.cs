/*
 * Splits console text on semicolons into lines and trims each one. The text before a line's first
 * space is the command name and the rest is its argument. The name is matched against commands,
 * ignoring case, and only the first match's OnCommand is invoked. Every trimmed line then goes to
 * onInput, whether or not it matched.
 */
using System;
using UnityEngine;

public class ConsoleInput : MonoBehaviour
{
    [Serializable]
    public class ConsoleInputEvent : UnityEngine.Events.UnityEvent<string>{}

    public ConsoleCommand[] commands;
    public ConsoleInputEvent onInput;
    
    private void HandleCommand(string incmd, string arg)
    {
        string cmd = incmd.ToLower();
        
        foreach(ConsoleCommand c in commands)
        {
            if(c.Command.ToLower() == cmd)
            {
                c.OnCommand.Invoke(arg);
                break;
            }
        }
    }

    private void HandleLine(string text)
    {
        string cmdText = text.Trim();
        int firstSpace = cmdText.IndexOf(' ');
        if(firstSpace < 0)
        {
            // A line with no space is a bare command and passes a null argument.
            HandleCommand(cmdText, null);
        }
        else
        {
            HandleCommand(cmdText.Substring(0,firstSpace).Trim(), cmdText.Substring(firstSpace+1).Trim());
        }

        onInput.Invoke(cmdText);
    }

    public virtual void OnConsoleInput(string text)
    {
        string[] cmds = text.Split(new char[] {';'});
        foreach(string cmd in cmds)
            HandleLine(cmd);
    }
}
