/*
 * Plain result holder with three public fields: a list of cards, a flag and an integer.
 */
using System.Collections.Generic;

public class CalcBestAttackResults
{
    public List<GameCard> AttackBases;
    public bool IsLethal;
    public int AuthDamage;
}
