using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace Qualenia.Xml
{
  /// <summary>
  /// Attribute to mark a field or property as being set from xml data
  /// </summary>
  public class FromXmlAttribute : Attribute
  {
    /// <summary>
    /// This is a marker only. SetAttributesFromXml checks for it, including when it is inherited.
    /// </summary>
    public FromXmlAttribute()
    {
    }
  }
}
