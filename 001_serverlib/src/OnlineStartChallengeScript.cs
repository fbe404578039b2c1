/*
 * Challenge screen. It sends a challenge to the named player with the chosen expansions through
 * the network screen, and success goes back two screens. Other screens can preset the opponent's
 * name in PlayerPrefs.
 */
using UnityEngine;

public class OnlineStartChallengeScript : StartMenuScreen
{
    public GuiTextField playerField;
    public SelectedExpansionsScript2 selexp;

    /// <summary>
    /// Writes the name under "OnlineChallenge.Player"; nothing here calls PlayerPrefs.Save.
    /// </summary>
    public static void SetChallenged(string name)
    {
        PlayerPrefs.SetString("OnlineChallenge.Player", name);
    }

    public void StartChallenge()
    {
        playerField.SavePrefs();
        SelectedExpansions exps = selexp.GetSelectedExpansions();

        string player = playerField.text;

        WWWForm form = new WWWForm();
        form.AddField("token", OnlineInfoManager.Instance.Token);
        form.AddField("opp", playerField.text);

        WWW www = OnlineInfoManager.Instance.GetStartChallengeWww(player, exps);

        PerformNetworkScript.Init("Start Challenge", "Challenging " + player, www, (script, wtext) =>
        {
            return "b:2";

        }, true);

        LoadMenu("PerformNetworkScreen");

    }

}
