using UnityEngine;

namespace NarayanaGames.ScoreFlashComponent {
    /// <summary>
    /// Describes an object with an OnGUI.
    /// </summary>
    public interface IHasOnGUI {
        /// <summary>
        /// Implementers expose OnGUI publicly so other code can call it directly.
        /// </summary>
        void OnGUI();
    }
}
