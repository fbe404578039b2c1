/*
 * Three transition states, In, Out and Hold, with values 0 to 2.
 */
using UnityEngine;

public enum SMTransitionState {
    In = 0, 
    
    Out = 1, 
    
    Hold = 2
}
