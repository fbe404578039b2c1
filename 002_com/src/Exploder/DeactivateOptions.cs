/*
 * Three choices, Never, OutsideOfCamera or Timeout, with values 0 to 2.
 */
using UnityEngine;

namespace Exploder {
    public enum DeactivateOptions {
        Never = 0, 
        
        OutsideOfCamera = 1, 
        
        Timeout = 2
    }
}
