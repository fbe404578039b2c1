/*
 * Lists whether an avatar is available, selected or locked.
 */
using UnityEngine;






public enum AvatarMode {
    Available, Selected, Locked
}
