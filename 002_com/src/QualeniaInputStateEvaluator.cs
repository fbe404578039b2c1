/*
 * Overridable default state rule: the name of the card's parent object, or "NoParent" for an
 * object with no parent. It matches the rule QualeniaInputMode uses when it has no evaluator.
 */
using UnityEngine;

public class QualeniaInputStateEvaluator : MonoBehaviour {
    public virtual string EvaluateState(GameObject o) {
        if (o.transform.parent == null) {
            return "NoParent";
        }
        return o.transform.parent.gameObject.name;
    }
}
