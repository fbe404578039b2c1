// Stand-in for the NarayanaGames ScoreFlash asset: a pushed message is logged, not drawn.
using UnityEngine;
using NarayanaGames.ScoreFlashComponent;

public class ScoreFlash : MonoBehaviour
{
    public ScoreMessage PushLocal(object message, GUIStyle style)
    {
        Debug.Log("[score flash] " + message);
        return new ScoreMessage();
    }
}

public class ScoreFlashFollow3D : MonoBehaviour { }

namespace NarayanaGames.ScoreFlashComponent
{
    public class ScoreMessage { }
}

