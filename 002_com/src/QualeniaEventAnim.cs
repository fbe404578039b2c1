/*
 * Two scene animation components whose steps run when reached in the queue and end at once: one
 * invokes a UnityEvent, the other instantiates a prefab.
 */
using UnityEngine;

public class QualeniaEventAnim : QualeniaAnim
{
  public UnityEngine.Events.UnityEvent perform;

  public override IQualeniaAnim CreateAnim ()
  {
    return new DelegateAnim (
      () => {
        perform.Invoke();
      }
    );
  }
}

public class QualeniaPrefabAnim : QualeniaAnim
{
  public GameObject prefab;

  public override IQualeniaAnim CreateAnim ()
  {
    return new DelegateAnim (
      () => {
        Instantiate(prefab);
      }
    );
  }
}
