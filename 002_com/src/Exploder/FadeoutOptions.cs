/*
 * Three choices, None, FadeoutAlpha or ScaleDown, with values 0 to 2.
 */
using UnityEngine;

namespace Exploder {
    public enum FadeoutOptions {
        None = 0, 
        
        FadeoutAlpha = 1, 
        
        ScaleDown = 2,
    }
}
