using UnityEngine;
using System.Xml.Serialization;


/// <summary>
/// Computes a new transform from a source transform.
/// </summary>
public delegate SaveTransform ComputeTransformDelegate( SaveTransform src );
