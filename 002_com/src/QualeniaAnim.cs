/*
 * Component base for animations set up in the scene: subclasses override CreateAnim, and PlayAnim
 * hands the result to the controller helper. Named parameters let other code supply objects or
 * strings, and a set parameterSource makes every lookup read from that source instead.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class QualeniaAnimParameter
{
  public string name;
  public GameObject objectValue;
  public string stringValue;
}

public class QualeniaAnim : MonoBehaviour
{
  public QualeniaAnimParameter GetParameter (string param, bool create = false)
  {
    // Reads follow the source chain, but creating or setting through a component with a source
    // throws.
    if (parameterSource != null) {
      if (create) {
        throw new UnityException ("parameterSource must be null to set parameters");
      }
      return parameterSource.GetParameter (param, create);
    }
    // Linear search; the first entry with the name wins.
    foreach (var p in parameters) {
      if (p.name == param) {
        return p;
      }
    }
    if (create) {
      var p = new QualeniaAnimParameter ();
      p.name = param;
      parameters.Add (p);
      return p;
    }
    return null;
  }

  public virtual IQualeniaAnim CreateAnim ()
  {
    throw new UnityException ("Not implememnted");
  }

  public QualeniaAnimHelper controller;

  public void SetObjectParameter (string param, GameObject o)
  {
    var p = GetParameter (param, true);
    p.objectValue = o;
  }

  public GameObject GetObjectParameter (string param)
  {
    // The parameter must exist, as lookup returns null when it is absent.
    var p = GetParameter (param);
    return p.objectValue;
  }

  public string GetStringParameter (string param)
  {
    var p = GetParameter (param);
    return p.stringValue;
  }

  public void SetStringParameter (string param, string o)
  {
    var p = GetParameter (param, true);
    p.stringValue = o;
  }

  public QualeniaAnim parameterSource;
  public List<QualeniaAnimParameter> parameters = new List<QualeniaAnimParameter> ();

  public void PlayAnim ()
  {
    controller.Add (CreateAnim ());
  }
}
