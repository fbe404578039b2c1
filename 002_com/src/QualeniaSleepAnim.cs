/*
 * Each CreateAnim returns a new SleepAnim lasting duration seconds.
 */
using UnityEngine;

public class QualeniaSleepAnim : QualeniaAnim {
    public float		duration;

   public override IQualeniaAnim CreateAnim() {
        return new SleepAnim(duration);
    }

}
