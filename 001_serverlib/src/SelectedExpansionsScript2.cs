using UnityEngine;

/// <summary>
/// The expansion picker: one ExpansionToggleButton per expansion, each optional. A toggle that is
/// on selects its expansion; a missing toggle leaves it off. Each toggle shows its on image and
/// label while on and its off ones while off.
/// </summary>
public class SelectedExpansionsScript2 : MonoBehaviour
{
	public ExpansionToggleButton gambitCardsToggle;
	public ExpansionToggleButton gambitShipsToggle;
	public ExpansionToggleButton crisisBasesAndShipsToggle;
	public ExpansionToggleButton crisisEventsToggle;
	public ExpansionToggleButton crisisHeroesToggle;
	public ExpansionToggleButton crisisFleetsToggle;

	public SelectedExpansions GetSelectedExpansions()
	{
		SelectedExpansions exp = new SelectedExpansions();
		exp.GambitsCardsOnly = IsOn(gambitCardsToggle);
		exp.GambitsShipsOnly = IsOn(gambitShipsToggle);
		exp.CrisisBasesAndShips = IsOn(crisisBasesAndShipsToggle);
		exp.CrisisEvents = IsOn(crisisEventsToggle);
		exp.CrisisHeroes = IsOn(crisisHeroesToggle);
		exp.CrisisFleets = IsOn(crisisFleetsToggle);
		return exp;
	}

	/// <summary>
	/// Sets the toggles to show exp.
	/// </summary>
	public void ShowSelected(SelectedExpansions exp)
	{
		SetOn(gambitCardsToggle, exp.GambitsCardsOnly);
		SetOn(gambitShipsToggle, exp.GambitsShipsOnly);
		SetOn(crisisBasesAndShipsToggle, exp.CrisisBasesAndShips);
		SetOn(crisisEventsToggle, exp.CrisisEvents);
		SetOn(crisisHeroesToggle, exp.CrisisHeroes);
		SetOn(crisisFleetsToggle, exp.CrisisFleets);
	}

	void Update()
	{
		// Clicks flip the toggles; their images and labels follow here.
		ShowState(gambitCardsToggle);
		ShowState(gambitShipsToggle);
		ShowState(crisisBasesAndShipsToggle);
		ShowState(crisisEventsToggle);
		ShowState(crisisHeroesToggle);
		ShowState(crisisFleetsToggle);
	}

	bool IsOn(ExpansionToggleButton toggle)
	{
		return toggle != null && toggle.Toggled;
	}

	void SetOn(ExpansionToggleButton toggle, bool on)
	{
		if (toggle != null)
		{
			toggle.Toggled = on;
			ShowState(toggle);
		}
	}

	void ShowState(ExpansionToggleButton toggle)
	{
		if (toggle == null)
			return;
		if (toggle.onImage != null)
			toggle.onImage.enabled = toggle.Toggled;
		if (toggle.onLabel != null)
			toggle.onLabel.enabled = toggle.Toggled;
		if (toggle.offImage != null)
			toggle.offImage.enabled = !toggle.Toggled;
		if (toggle.offLabel != null)
			toggle.offLabel.enabled = !toggle.Toggled;
	}
}
