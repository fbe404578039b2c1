/*
 * Carries data between card abilities and the UI. Pre-input objects describe what an ability needs
 * the player to choose, either a menu or a card selection, and CardAbilityInput brings the choice
 * back as a card or an index.
 */
using UnityEngine;

public class CardAbilityInput
{
	public GameCard SelectedCard;
	/// <summary>
	/// Stays -1 when the choice is a card; SelectedCard stays null when the choice is an index.
	/// </summary>
	public int SelectedIndex = -1;
	
	public CardAbilityInput(GameCard gc)
	{
		this.SelectedCard = gc;
	}
	
	public CardAbilityInput(int idx)
	{
		this.SelectedIndex = idx;
	}
}

public class CardAbilityPreInput
{
	public CardAbility Ability;
	public CardAbilityPreInput(CardAbility ab)
	{
		Ability = ab;
	}
}

public class MenuPreInput : CardAbilityPreInput
{
	public ChoiceItem[] Items;
	
	public MenuPreInput(CardAbility ab, ChoiceItem[] items) : base(ab)
	{
		this.Items = items;
	}
}

public class SelectCardPreInput : CardAbilityPreInput
{
	public string Message;
	public int Count;
	public int MinCount;
	public GameCardFilterDelegate Filter;
	public string action = "Select";
	public bool SelectFromHand;
	public bool ZoomTint;
	
	/// <summary>
	/// MinCount, SelectFromHand and ZoomTint stay at their defaults unless set after construction.
	/// </summary>
	public SelectCardPreInput(CardAbility ab, string amsg, int acount, GameCardFilterDelegate dlg) : base(ab)
	{
		Message = amsg;
		Count = acount;
		Filter = dlg;
	}
}
