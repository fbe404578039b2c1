/*
 * Tracks a coroutine-driven animation through not started, started and ended.
 */
using UnityEngine;



enum CoroutineAnimState {
    NotStarted,
    Started,
    Ended
}
