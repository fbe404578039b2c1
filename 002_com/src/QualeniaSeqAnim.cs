/*
 * CreateAnim builds a SeqAnim with animMode and delay, holding a fresh anim from each entry of
 * anims in order. PlaySeq plays it through the base class's PlayAnim.
 */
using UnityEngine;

public class QualeniaSeqAnim : QualeniaAnim {
    public SeqAnim.Mode     animMode;
    public float            delay;
    public QualeniaAnim[]        anims;

    public void Start () {
        // An empty anims array is filled with QualeniaAnimUtils.GetChildren, and then each
        // sub-anim's parameterSource is set to this sequence.
        if (anims == null || anims.Length == 0) {
            anims = QualeniaAnimUtils.GetChildren<QualeniaAnim>(gameObject);
        }

        foreach (var anim in anims) {
            anim.parameterSource = this;
        }
    }

    public override IQualeniaAnim CreateAnim() {
        var seq = new SeqAnim(animMode, delay);
        foreach (var anim in anims) {
            seq.Add(anim.CreateAnim());
        }
        return seq;
    }

    public void PlaySeq() {
        PlayAnim();
    }
}
