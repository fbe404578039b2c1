/*
 * Pairs a mesh with a centroid point, as plain data with no logic.
 */
using UnityEngine;

namespace Exploder.Core {
    public struct CutterMesh {
        public Mesh mesh;
        
        public Vector3 centroid;
    }
}
