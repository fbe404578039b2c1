/*
 * Local two-player setup. It starts a pass-and-play game from two names and the selected
 * expansions, or resumes a saved one, and then loads the game board.
 */
using System;
using UnityEngine;

public class PassAndPlayScreen : StartMenuScreen
{
    public GuiTextField p1;
    public GuiTextField p2;

    public GuiButton resumeBtn;
    public SelectedExpansionsScript2 expansions;
    public GameObject warningBox;

    public void StartGame()
    {
        // Both names must be non-empty and different; otherwise only the warning box appears.
        if (p1.text.Length > 0 && 
            p2.text.Length > 0 &&
            p1.text != p2.text)
        {
            p1.SavePrefs();
            p2.SavePrefs();
            SelectedExpansions exps = expansions.GetSelectedExpansions();

            // Range with int bounds excludes the upper bound, so this gives 0 or 1, and each name
            // is passed first with even odds.
            if (UnityEngine.Random.Range(0, 2) == 0)
            {
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p1.text, p2.text, exps));
            }
            else
            {
                AppUi.SetStartup(new BattleboardPassAndPlayHandler(p2.text, p1.text, exps));
            }

            GuiNavManager.Instance.Go("l:gameboard");
        }
        else
        {
            warningBox.SetActive(true);
            return;
        }
    }

    void WarningOk()
    {
        warningBox.SetActive(false);
    }



    public void Swap()
    {
        string tmp = p1.text;
        p1.text = p2.text;
        p2.text = tmp;
    }

    new public void Start()
    {
        base.Start();

        // Resume is enabled only when a saved pass-and-play game exists.
        resumeBtn.enabled = SaveGameManager.HasPassAndPlaySaveGame;
    }


    public void ResumeGame()
    {
        AppUi.SetStartup(new BattleboardPassAndPlayHandler(SaveGameManager.LoadPassAndPlayGame()));
        GuiNavManager.Instance.Go("l:gameboard");
    }
}
