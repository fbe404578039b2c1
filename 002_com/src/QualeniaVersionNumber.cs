/*
 * Wraps a dotted version string and compares versions part by part.
 */
using System;

public class QualeniaVersionNumber
{
	public static QualeniaVersionNumber Instance
	{
		get { return new QualeniaVersionNumber("3.0.241"); }
	}

	public QualeniaVersionNumber(string s)
	{
		mVerStr = s;
	}
	
	public override string ToString()
	{
		return mVerStr;
	}
	
	/// <summary>
	/// Compares parts as integers, with a missing part counted as 0: "3.0" against "3.0.1" gives 0
	/// &lt; 1, so true. Equal versions give false, and a "#" prefix on this version always gives
	/// true.
	/// </summary>
	public bool IsBefore(QualeniaVersionNumber b)
	{
		if (mVerStr.StartsWith("#")) 
			return true;
		
		QualeniaVersionNumber a = this;
		string[] ap = a.mVerStr.Split('.');
		string[] bp = b.mVerStr.Split('.');
		
		for (int n = Math.Max(ap.Length, bp.Length), i = 0; i < n; i++)
		{
			int avalue = i >= ap.Length ? 0 : int.Parse(ap[i]);
			int bvalue = i >= bp.Length ? 0 : int.Parse(bp[i]);
			if (avalue < bvalue) return true;
			else if (avalue > bvalue) return false;
		}
		return false;
	}
	
	
	string mVerStr;
}
