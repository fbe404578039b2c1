/*
 * List helpers that return an element while either removing it, which shifts later indices down,
 * or overwriting its slot with default(T), which keeps Count and indices unchanged. DeepCopy
 * clones a list through a binary serialize-and-deserialize round trip.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Linq;

public static class ListExtensions 
{
	
	public static T GetAndRemove<T>(this List<T> list, int index)
	{
		T result = list[index];		
		list.RemoveAt(index);		
		return result;
	}

	public static T GetAndMakeNull<T>(this List<T> list, int index)
	{
    T result = list[index];		
    list[index] = default(T);
		return result;
	}

	public static T FirstAndRemove<T>(this List<T> list)
	{
		// First throws on an empty list, as does Last further below.
		T result = list.First();		
		list.Remove( result );		
		return result;
	}

	public static T FindAndRemove<T>( this List<T> list, System.Func<T,bool> predicate)
	{
	  // Work around for Android IL2Cpp compiler issue for Linq .First() implementation
		T result = default(T);
	  result = list.First(predicate);
		list.Remove( result );		
		return result;
	}
	
	public static T FindAndMakeNull<T>( this List<T> list, System.Func<T,bool> predicate)
    {
        // Throws when nothing matches; IndexOf then finds the first element equal to the match.
        T result = list.First(predicate);
		int index = list.IndexOf(result);		
		list[index] = default(T);
		return result;
    }


	public static T LastAndRemove<T>(this List<T> list)
	{
		T result = list.Last();		
		// RemoveAt on the last index removes the item without shifting any other element.
		list.RemoveAt( list.Count - 1 );		
		return result;
	}

	public static T LastAndMakeNull<T>(this List<T> list)
	{
		T result = list.Last();		
		int index = list.Count - 1;		
        list[index] = default(T);
		return result;
	}


    public static List<T> DeepCopy<T>( this List<T> listToClone )
    {
        MemoryStream stream = new MemoryStream();
        BinaryFormatter formatter = new BinaryFormatter();
        // Every element type must be serializable, or BinaryFormatter throws.
        formatter.Serialize(stream, listToClone );
        stream.Position = 0;
        return (List<T>)formatter.Deserialize(stream);
    }
}
