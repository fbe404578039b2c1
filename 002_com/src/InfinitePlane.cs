/*
 * On Awake, builds a Plane from the first three mesh vertices in world space, then maps screen
 * points to hits on that plane. The plane is fixed at Awake, so later moves of the object do not
 * change it.
 */
using UnityEngine;

public class InfinitePlane : MonoBehaviour {
    public Plane plane;

    void Awake()
    {
        Vector3[] v = GetComponent<MeshFilter>().mesh.vertices;
        Transform t = transform;
        plane = new Plane(
            t.TransformPoint(v[0]), 
            t.TransformPoint(v[1]), 
            t.TransformPoint(v[2]));
    }

    public bool Raycast(Vector2 pos, out Vector3 hit)
    {
        return Raycast(pos, out hit, Camera.main);
    }

    public bool Raycast(Vector2 pos, out Vector3 hit, Camera cam)
    {
        Ray ray = cam.ScreenPointToRay(pos);
        float d;
        if(!plane.Raycast(ray, out d)) {
            hit = Vector3.zero;
            return false;
        }
        hit = ray.origin + d * ray.direction;
        return true;
    }
}
