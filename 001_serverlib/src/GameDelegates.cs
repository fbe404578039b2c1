/*
 * Delegates that act on an array of indexes, or score it as a float.
 */
using UnityEngine;


public delegate void CombiCallback(int[] indexes);
public delegate float CombiEvaluator(int[] indexes);
