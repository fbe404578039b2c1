/*
 * Queues each text animation on the shared animation helper so it attaches to its target only when
 * reached. It staggers concurrent ones through mAnims, which holds every animation still running.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CardTextAnimator : MonoBehaviour
{
  public QualeniaAnimHelper animController;

  public float multiDelay = .5f;
  public float sequenceDelay = .5f;

  List<CardTextAnimation> mAnims = new List<CardTextAnimation> ();

  public void StartAnim (GameObject target, CardTextAnimation anim)
  {
    if (target == null) {
      return;
    }
    // Hidden until its queued step runs.
    anim.gameObject.SetActive (false);
    animController.Add (new DelegateAnim (
      () => {
        GameObject cloneObject = anim.gameObject;
        cloneObject.SetActive (true);
        cloneObject.transform.SetParent (target.transform, false);
        cloneObject.transform.localPosition = Vector3.zero;
        cloneObject.transform.localRotation = Quaternion.identity;
        cloneObject.transform.localScale = Vector3.one;
        anim.target = target;

        // Compute the total amount of animation in progress for this target
        int sameTarget = mAnims.Count (x => x.target == target);
        // With one running on this target, two in total and both delays 0.5, delay = 0.5 + 1.0 =
        // 1.5 s.
        anim.delay = sameTarget * multiDelay + mAnims.Count * sequenceDelay;
        mAnims.Add (anim);
        anim.OnComplete = () => mAnims.Remove (anim);
        anim.StartAnim ();
      }));
  }

}
