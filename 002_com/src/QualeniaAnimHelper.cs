/*
 * Routes animation steps either into a SeqAnim being filled by Buffer or to the primary
 * controller, which is found once and cached. Adding a plain action wraps it in a DelegateAnim
 * that runs it when reached and ends at once.
 */
using UnityEngine;
using System.Linq;

[System.Serializable]
public class QualeniaAnimHelper 
{
  public QualeniaAnimController controller;

  public void Buffer (SeqAnim seq, System.Action act)
  {
    if (mBuffer != null) {
      throw new UnityException ("Nested Buffer() not supported");
    }
    mBuffer = seq;
    act ();
    mBuffer = null;
  }

  SeqAnim mBuffer;

  public void Add (IQualeniaAnim anim)
  {
    if (mBuffer != null) {
      mBuffer.Add (anim);
    }
    else {
      AnimController.Add (anim);
    }
  }

  public void Add (System.Action act)
  {
    DelegateAnim da = new DelegateAnim (
    () => {
      act ();
    });
    Add (da);
  }

  QualeniaAnimController AnimController {
    get {
      if (controller == null) {
        // Picks the first controller marked IsPrimary.
        var cs = Object.FindObjectsOfType<QualeniaAnimController> ();
        controller = cs.FirstOrDefault (x => x.IsPrimary);
        if (controller == null) {
          throw new UnityException ("Unable to find animController");
        }
      }
      return controller;
    }
  }
}
