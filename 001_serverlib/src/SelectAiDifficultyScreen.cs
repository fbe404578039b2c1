/*
 * Lets the player pick an AI difficulty with three toggle buttons and remembers the choice in a
 * pref. Starting a game launches a match against the matching AI with the selected expansions.
 */
using UnityEngine;

public class SelectAiDifficultyScreen : StartMenuScreen 
{
	public GuiToggleButton easyBtn;
	public GuiToggleButton medBtn;
	public GuiToggleButton hardBtn;
	
	InitGamePlayerInfo easyAi = new InitGamePlayerInfo("Easy AI", "Viper", "Easy");
	InitGamePlayerInfo medAi = new InitGamePlayerInfo("Medium AI", "Corvette", "Medium");
	InitGamePlayerInfo hardAi = new InitGamePlayerInfo("Hard AI", "Brain World", "Hard");

	public SelectedExpansionsScript2 expansions;

	/// <summary>
	/// Stored values are "easy", "med" and "hard"; Start maps anything else to easy.
	/// </summary>
	public PrefBackedVar mDifficulty = new PrefBackedVar("ai.difficulty", "easy");

	public void EasyClick()
	{
		easyBtn.Toggled = true;
		medBtn.Toggled = false;
		hardBtn.Toggled = false;
		mDifficulty.Value = "easy";
	}

	public void MedClick()
	{
		easyBtn.Toggled = false;
		medBtn.Toggled = true;
		hardBtn.Toggled = false;
		mDifficulty.Value = "med";
	}

	public void HardClick()
	{
		easyBtn.Toggled = false;
		medBtn.Toggled = false;
		hardBtn.Toggled = true;
		mDifficulty.Value = "hard";
	}

	public void Start()
	{

		base.Start();

		switch (mDifficulty.Value)
		{
		case "med":
			MedClick();
			break;
		case "hard":
			HardClick();
			break;
		default:
			EasyClick();
			break;
		}
	}

	public void StartGame()
	{
		InitGamePlayerInfo ai = easyAi;
		// Reads the toggles rather than mDifficulty; easy is used when neither medium nor hard is
		// toggled.
		if (medBtn.Toggled)
			ai = medAi;
		else if (hardBtn.Toggled)
			ai = hardAi;
		
		AppUi.StartNewVsAi(ai, expansions.GetSelectedExpansions());
		
		GuiNavManager.Instance.Go("l:gameboard");
	}
}
