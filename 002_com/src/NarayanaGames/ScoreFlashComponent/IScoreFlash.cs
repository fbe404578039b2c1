/*
 * Declares how messages are pushed as score flashes. Every overload takes the message as an object
 * and returns a ScoreMessage. Local, screen and world placements each have variants taking a Color
 * or a GUIStyle, optionally with a second high-density style and a messageQueueID.
 */
using UnityEngine;

namespace NarayanaGames.ScoreFlashComponent {
    /// <summary>
    /// Describes the functionality of a ScoreFlash instance.
    /// </summary>
    public interface IScoreFlash {
        /// <summary>
        /// PushLocal takes no position at all. Its six overloads range from the message alone to a
        /// message with two styles and a queue ID.
        /// </summary>
        ScoreMessage PushLocal(object message);
        ScoreMessage PushLocal(object message, Color color);
        ScoreMessage PushLocal(object message, GUIStyle style);
        ScoreMessage PushLocal(object message, GUIStyle style, GUIStyle styleHighDensity);
        ScoreMessage PushLocal(object message, GUIStyle style, GUIStyle styleHighDensity, int messageQueueID);
        ScoreMessage PushLocal(object message, Color color, int messageQueueID);

        /// <summary>
        /// PushScreen adds a Vector2 screen position ahead of the same six argument patterns that
        /// PushLocal uses.
        /// </summary>
        ScoreMessage PushScreen(Vector2 screenPosition, object message);
        ScoreMessage PushScreen(Vector2 screenPosition, object message, Color color);
        ScoreMessage PushScreen(Vector2 screenPosition, object message, GUIStyle style);
        ScoreMessage PushScreen(Vector2 screenPosition, object message, GUIStyle style, GUIStyle styleHighDensity);
        ScoreMessage PushScreen(Vector2 screenPosition, object message, GUIStyle style, GUIStyle styleHighDensity, int messageQueueID);
        ScoreMessage PushScreen(Vector2 screenPosition, object message, Color color, int messageQueueID);
        
        /// <summary>
        /// This PushWorld group anchors on a Vector3 world position plus a Vector2 screen offset,
        /// again with the six argument patterns.
        /// </summary>
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message);
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message, Color color);
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message, GUIStyle style);
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message, GUIStyle style, GUIStyle styleHighDensity);
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message, GUIStyle style, GUIStyle styleHighDensity, int messageQueueID);
        ScoreMessage PushWorld(Vector3 worldPosition, Vector2 screenOffset, object message, Color color, int messageQueueID);
        /// <summary>
        /// The ScoreFlashFollow3D overloads replace position and offset with a single follow
        /// object. They come in four forms, none of which takes a messageQueueID.
        /// </summary>
        ScoreMessage PushWorld(ScoreFlashFollow3D follow3D, object message);
        ScoreMessage PushWorld(ScoreFlashFollow3D follow3D, object message, Color color);
        ScoreMessage PushWorld(ScoreFlashFollow3D follow3D, object message, GUIStyle style);
        ScoreMessage PushWorld(ScoreFlashFollow3D follow3D, object message, GUIStyle style, GUIStyle styleHighDensity);
    }
}
