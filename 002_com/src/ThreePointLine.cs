/*
 * Animates a row of arrows along a two-segment path from p1 through a bend p2 to p3. The arrows
 * turn from the first segment's direction to the second around the middle. SetPoints fixes the
 * path, Update sizes the arrow pool to the distance and places every arrow each frame, and Clear
 * destroys all arrows.
 */
using UnityEngine;
using System.Collections.Generic;

public class ThreePointLine : MonoBehaviour {
    public Vector3 p1, p2, p3;
    public GameObject arrowPrefab;
    public float travelTime = 2f;
    public float arrowSpacing = 0.5f;
    public float midRotationStartT = 0.45f;
    public float midRotationEndT = 0.55f;

    private Quaternion q1, q2;
    private List<GameObject> arrows = new List<GameObject>();
    public Vector3 p2Offset;
    
    public void SetPoints(Vector3 x1, Vector3 x2)
    {
        p1 = x1;
        p3 = x2;
        // p2 is the midpoint moved by p2Offset; with a zero offset both rotations are the same.
        p2 = Vector3.Lerp(p1, p3, 0.5f) + p2Offset;
        q1 = Quaternion.LookRotation(p2 - p1);
        q2 = Quaternion.LookRotation(p3 - p2);
    }

    public void Clear()
    {
        resize(0);
    }

    public Vector3 LerpPos(float t)
    {
        if(t < 0f)
            return p1;
        if(t < 0.5f)
            return Vector3.Lerp(p1, p2, t*2f);
        if(t < 1f)
            return Vector3.Lerp(p2, p3, (t - 0.5f)*2f);
        
        return p3;
    }

    public Quaternion LerpRot(float t)
    {
        if(t < midRotationStartT)
            return q1;
        if(t > midRotationEndT)
            return q2;
        return Quaternion.Lerp(q1, q2, (t - midRotationStartT)/(midRotationEndT - midRotationStartT));
    }

    private void resize(int n)
    {
        while(arrows.Count > n) {
            Destroy(arrows[arrows.Count-1]);
            arrows.RemoveAt(arrows.Count-1);
        }
        while(arrows.Count < n) {
            GameObject g = Instantiate(arrowPrefab);
            g.transform.parent = this.transform;
            arrows.Add(g);
        }
    }

    public void Update()
    {
        // Skipped while p2 equals an end point, as before any SetPoints call, when all points are
        // zero.
        if(p1 == p2 || p2 == p3)
            return;
    	int n = (int)Mathf.Round(Vector3.Distance(p1, p3) / arrowSpacing);
        n = Mathf.Max(2, n);
        resize(n);
        for(int i = 0; i < arrows.Count; i++)
        {
            // Arrows sit 1/n apart in t and all share one offset that cycles from 0 to 1/n every
            // travelTime/n seconds. For example, with 4 arrows, arrow 2 moves from t 0.5 to 0.75,
            // then jumps back.
            float t = (float)i / (float)arrows.Count + Mathf.Repeat(Time.time / travelTime, 1f / (arrows.Count));
            arrows[i].transform.position = LerpPos(t);
            arrows[i].transform.rotation = LerpRot(t);
        }
    }
}
