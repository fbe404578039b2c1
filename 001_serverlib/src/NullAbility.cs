/*
 * Empty ability used as the shared default for every ability slot; it reports itself as null and
 * as simple.
 */
using UnityEngine;

public class NullAbility : CardAbility
{
    public NullAbility() { }
    public static NullAbility Instance = new NullAbility();
    public override bool IsNull() { return true; }
	public override bool IsSimple() { return true; }
}
