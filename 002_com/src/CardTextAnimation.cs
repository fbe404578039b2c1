/*
 * Plays a floating text effect: after delay it optionally plays a clip, slides the object by
 * delta, and in a parallel sequence fades its CanvasGroup in, holds and fades out. The move spans
 * fadeIn plus hold plus fadeOut, so both sequences end together.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Linq.Expressions;
using DG.Tweening;

public class CardTextAnimation : MonoBehaviour
{
  public Vector3 delta;
  public CanvasGroup alphaGroup;
  public float fadeInTime;
  public float holdTime;
  public float fadeOutTime;
  public GameObject target;
  public AudioClip clip;
  public UnityEngine.Audio.AudioMixerGroup mixer;
  [Range (0f, 1f)]
  public float volume = 1.0f;

  public float delay;

  public Action OnComplete;

  public void StartAnim ()
  {
    alphaGroup.alpha = 0;
    // The end point is fixed from the position at this call.
    var move = DOTween.To (() => gameObject.transform.position,
                           x => gameObject.transform.position = x,
                           transform.position + delta,
                           fadeInTime + fadeOutTime + holdTime);

    var up = DOTween.To (() => alphaGroup.alpha,
                         x => alphaGroup.alpha = x,
                         1,
                         fadeInTime);
    var down = DOTween.To (() => alphaGroup.alpha,
                           x => alphaGroup.alpha = x,
                           0,
                           fadeOutTime);

    var seq = DOTween.Sequence ()
                     .AppendInterval (delay);
    if (clip != null) {
      seq.AppendCallback (() => QualeniaSoundAnim.PlaySound (clip, volume, mixer));
    }
    seq.Append (move)
       .AppendInterval (.1f)
       .OnComplete (() => {
                       // Both the callback and the Destroy run only when a callback is assigned.
                       if (OnComplete != null) {
                        OnComplete();
                        Destroy(gameObject);
                       }
                    });

    DOTween.Sequence ()
           .AppendInterval (delay)
           .Append (up)
           .AppendInterval (holdTime)
           .Append (down);

  }
}
