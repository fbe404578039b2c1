using System;
using System.Linq;

/// <summary>
/// A faction read from data files: Parse takes the member name or the faction string, ToString
/// gives the faction string of the card definitions, and Equals matches either a faction or that
/// string.
/// </summary>
public class StarRealmsFaction
{
    public static readonly StarRealmsFaction Blob = new StarRealmsFaction("Blob", ASFaction.Blob);
    public static readonly StarRealmsFaction MachineCult = new StarRealmsFaction("MachineCult", ASFaction.MachineCult);
    public static readonly StarRealmsFaction StarEmpire = new StarRealmsFaction("StarEmpire", ASFaction.StarEmpire);
    public static readonly StarRealmsFaction TradeFederation = new StarRealmsFaction("TradeFederation", ASFaction.TradeFederation);
    public static readonly StarRealmsFaction Unaligned = new StarRealmsFaction("Unaligned", ASFaction.Unaligned);
    static readonly StarRealmsFaction[] All = { Blob, MachineCult, StarEmpire, TradeFederation, Unaligned };

    readonly string mMember;
    readonly string mName;

    StarRealmsFaction(string member, string name) {
        mMember = member;
        mName = name;
    }

    public static StarRealmsFaction Parse(string s) {
        var f = All.FirstOrDefault(x => string.Equals(x.mMember, s, StringComparison.OrdinalIgnoreCase)
            || string.Equals(x.mName, s, StringComparison.OrdinalIgnoreCase));
        if (f == null)
            throw new ArgumentException("Unknown faction " + s);
        return f;
    }

    public override bool Equals(object o) {
        return o is StarRealmsFaction ? ReferenceEquals(o, this) : o is string && (string)o == mName;
    }

    public override int GetHashCode() {
        return mName.GetHashCode();
    }

    public override string ToString() {
        return mName;
    }
}
