/*
 * Reads XML attributes with fallbacks: a missing attribute gives def, GetXmlAttr also covers a
 * null node, and GetIntAttr parses the text as int.
 */
using System.Xml;

public static class XmlUtils {
	public static string GetAttr(this XmlNode node, string attr, string def) {
		if (node.Attributes[attr] == null) return def;
		return node.Attributes[attr].Value;
	}

	public static string GetXmlAttr(XmlNode node, string attr, string def) {
		return node == null ? def : node.GetAttr(attr, def);
	}

	public static int GetIntAttr(XmlNode node, string attr, int def) {
		// def only stands in for a missing attribute; one that is present but not a number makes
		// int.Parse throw.
		return int.Parse(node.GetAttr(attr, def.ToString()));
	}
}
