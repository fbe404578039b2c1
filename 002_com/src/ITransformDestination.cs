/*
 * Exposes a read and write TransformStruct Destination property.
 */
using UnityEngine;

public interface ITransformDestination {
	TransformStruct Destination {get;set;}
}
