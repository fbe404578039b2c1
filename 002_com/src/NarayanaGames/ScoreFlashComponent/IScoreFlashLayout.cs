using UnityEngine;

namespace NarayanaGames.ScoreFlashComponent {
    /// <summary>
    /// Describes the functionality of builtin ScoreFlash layouts.
    /// </summary>
    public interface IScoreFlashLayout {
        /// <summary>
        /// Both values are read-only for callers.
        /// </summary>
        float MaxWidth { get; }
        float MinPaddingX { get; }
    }
}
