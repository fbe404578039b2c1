using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using System.Reflection;

namespace Qualenia.Xml
{
  /// <summary>
  /// Extension methods that assist with parsing xml
  /// </summary>
  public static class XmlExtensions
  {
    /// <summary>
    /// Find a single child element with the given name
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static XmlElement GetChildElement(this XmlElement el, string name)
    {
      // GetElementsByTagName searches all descendants, not only direct children, so a same-named
      // grandchild also counts toward the too-many check.
      var eles = el.GetElementsByTagName(name);
      if (eles.Count == 0)
        return null;
      else if (eles.Count > 1)
        throw new ArgumentException(name + " element found too mant: " + eles.Count);
      // Absence gives null, and more than one match throws.
      return eles[0] as XmlElement;
    }

    /// <summary>
    /// Find a single child element with the given name
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static XmlElement GetRequiredElement(this XmlElement el, string name)
    {
      // This uses the same descendant-wide search as GetChildElement, but absence throws instead
      // of returning null.
      var eles = el.GetElementsByTagName(name);
      if (eles.Count == 0)
        throw new ArgumentException(name + " element not found");
      else if (eles.Count > 1)
        throw new ArgumentException(name + " element found too mant: " + eles.Count);
      return eles[0] as XmlElement;
    }

    /// <summary>
    /// Checks for existance of a child element with the given names
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool HasElement(this XmlElement el, string name)
    {
      var eles = el.GetElementsByTagName(name);
      // This is true if any descendant at any depth has this name.
      return eles.Count > 0;
    }

    /// <summary>
    /// Returns the only child element
    /// </summary>
    /// <param name="el"></param>
    /// <returns></returns>
    public static XmlElement OnlyChildElement(this XmlElement el)
    {
      // Only direct element children are walked, skipping text, comment and whitespace nodes. Zero
      // or more than one child throws.
      var itor = el.GetElements().GetEnumerator();
      if (!itor.MoveNext())
        throw new ArgumentException("OnlyChildElement(): no element found");
      var onlyChild = itor.Current;
      if (itor.MoveNext())
        throw new ArgumentException("OnlyChildElement(): too many elements found");
      return onlyChild;

    }

    /// <summary>
    /// Returns all attributes for the given element
    /// </summary>
    /// <param name="el"></param>
    /// <returns></returns>
    public static IEnumerable<XmlAttribute> GetAttributes(this XmlElement el)
    {
      // This is lazy, so filtering happens only when the result is enumerated.
      foreach (object n in el.Attributes)
      {
        if (n is XmlAttribute)
        {
          yield return n as XmlAttribute;
        }
      }
    }

    /// <summary>
    /// Returns an attribute with the given names from the element. 
    /// An exception is thrown if the attribute doesn't exist.
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static string GetRequiredAttribute(this XmlElement el, string name)
    {
      // The indexer gives null only for a missing attribute; a present but empty attribute yields
      // "".
      var att = el.Attributes[name];
      if (att == null)
        throw new ArgumentException(name + " attribute not found");
      return att.Value;
    }

    /// <summary>
    /// Returns an int attribute with the given name from the element. 
    /// An exception is thrown if the attribute doesn't exist.
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static int GetIntAttribute(this XmlElement el, string name)
    {
      var att = el.Attributes[name];
      if (att == null)
        throw new ArgumentException(name + " attribute not found");
      // Convert.ToInt32 uses the current culture and throws FormatException on non-numeric text
      // and OverflowException outside the int range.
      return Convert.ToInt32(att.Value);
    }
    /// <summary>
    /// Returns a bool attribute with the given name from the element. 
    /// An exception is thrown if the attribute doesn't exist.
    /// </summary>
    /// <param name="el"></param>
    /// <param name="name"></param>
    /// <returns></returns>
    public static bool GetBoolAttribute(this XmlElement el, string name)
    {
      var att = el.Attributes[name];
      if (att == null)
        throw new ArgumentException(name + " attribute not found");
      // Only "True" or "False" (any case, surrounding whitespace allowed) parse; "1" or "yes"
      // throws FormatException.
      return Convert.ToBoolean(att.Value);
    }

    /// <summary>
    /// Returns all elements for current xml element
    /// </summary>
    /// <param name="el"></param>
    /// <returns></returns>
    public static IEnumerable<XmlElement> GetElements(this XmlElement el)
    {
      // Only direct children that are elements are yielded, lazily.
      foreach (object n in el.ChildNodes)
      {
        if (n is XmlElement)
        {
          yield return n as XmlElement;
        }
      }
    }
    
    /// <summary>
    /// Check to see if a member has an attribute
    /// </summary>
    /// <param name="inf"></param>
    /// <returns></returns>
    static bool HasFromXmlAttribute(MemberInfo inf)
    {
      // With inherit set to true, the marker is found on members inherited from base classes too.
      var attributes = inf.GetCustomAttributes(typeof(FromXmlAttribute), true);
      if (attributes.Length > 0)
        return true;
      return false;
    }
    
    /// <summary>
    /// Set fields/properties that are marked with @FromXmlAttribute with a value from the xml element 
    /// whose name matches with the field/property name
    /// </summary>
    /// <param name="target"></param>
    /// <param name="e"></param>
    public static void SetAttributesFromXml(object target, XmlElement e )
    {
      // Check all fields
      var fields = target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
      // Only public instance members are considered. The XML attribute name must match the member
      // name exactly, including case.
      foreach (var field in fields)
      {
        if (!HasFromXmlAttribute(field))
          continue;
        string value = e.GetAttribute(field.Name);
        // GetAttribute returns "" for a missing attribute, so missing and empty values both leave
        // the member unchanged.
        if ( string.IsNullOrEmpty(value))
          continue;
        // Enum.Parse here is case-sensitive, unlike ToEnum. Convert.ChangeType uses the current
        // culture, so decimal separators follow the locale.
        if ( field.FieldType.IsEnum)
           field.SetValue(target, Enum.Parse(field.FieldType, value));
        else
          field.SetValue( target, Convert.ChangeType(value, field.FieldType));
      }
      // Properties follow the same rules as fields, and a marked property without a setter throws
      // when assigned.
      var properties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance);
      foreach( var property in properties)
      {
        if (!HasFromXmlAttribute(property))
          continue;
        string value = e.GetAttribute(property.Name);
        if (string.IsNullOrEmpty(value))
          continue;
        if (property.PropertyType.IsEnum)
          property.SetValue(target, Enum.Parse(property.PropertyType, value), null);
        else
          property.SetValue(target, Convert.ChangeType(value, property.PropertyType), null );
      }
    }
  }
}
