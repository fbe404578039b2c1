using UnityEngine;

/// <summary>
/// The board's mark that the online game is not connected; shown only while enabled.
/// </summary>
public class DcIndicatorScript : MonoBehaviour
{
}
