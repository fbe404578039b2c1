/// <summary>
/// What the player has bought. A package counts as purchased only once a purchase has succeeded
/// through the game and been recorded here; the record is kept obscured.
/// </summary>
public class Registration
{
	static Registration mInstance;

	public static Registration Instance
	{
		get
		{
			if (mInstance == null)
				mInstance = new Registration();
			return mInstance;
		}
	}

	static PrefBool Record(PackageNames package)
	{
		return new PrefBool("registration." + package, true);
	}

	public bool IsPurchase(PackageNames package)
	{
		return Record(package).Value;
	}

	public void SetPurchased(PackageNames package, bool purchased)
	{
		Record(package).Value = purchased;
	}
}
