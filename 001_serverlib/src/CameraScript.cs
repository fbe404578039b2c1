/*
 * Jiggles the object's local position by a random x and y offset of up to shakeAmount every frame
 * for shakeTime seconds, then returns it to where it started. StartCameraShake runs this as a
 * coroutine.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Shakes the board's camera for a moment.
/// </summary>
public class CameraScript : MonoBehaviour
{
   public float shakeTime = 0.5f;
   public float shakeAmount = 0.1f;

   public void StartCameraShake()
   {
      StartCoroutine(Shake());
   }

   IEnumerator Shake()
   {
      Vector3 origin = transform.localPosition;
      float end = Time.time + shakeTime;
      while(Time.time < end)
      {
         transform.localPosition = origin + new Vector3(Random.Range(-shakeAmount, shakeAmount), Random.Range(-shakeAmount, shakeAmount), 0);
         yield return null;
      }
      transform.localPosition = origin;
   }
}
