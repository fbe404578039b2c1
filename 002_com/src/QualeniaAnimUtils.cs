/*
 * Collects one component type from a GameObject's direct children, as an array or keyed by child
 * name.
 */
using UnityEngine;
using System.Collections.Generic;


public class QualeniaAnimUtils
{
	public static T[] GetChildren<T>(GameObject go)
	{
		// http://answers.unity3d.com/questions/325399/refrence-the-inactive-with-transformfindname-inste.html

		var list = new List<T>();
		// Walks only the direct children, inactive ones included, and skips any child without the
		// component.
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			var comp = go.transform.GetChild(i).GetComponent<T>();
			if (comp != null)
				list.Add(comp);
		}
		
		return list.ToArray();
	}

	public static Dictionary<string, T> GetChildrenLookup<T>(GameObject go)
	{
		// http://answers.unity3d.com/questions/325399/refrence-the-inactive-with-transformfindname-inste.html

		var retdict = new Dictionary<string, T>();
		for (int i = 0; i < go.transform.childCount; ++i)
		{
			var transform = go.transform.GetChild(i);
			var comp = transform.GetComponent<T>();
			// Dictionary.Add throws on a second child with the same name, so child names must be
			// unique.
			if (comp != null)
				retdict.Add(transform.gameObject.name, comp);
		}

		return retdict;
	}

}
