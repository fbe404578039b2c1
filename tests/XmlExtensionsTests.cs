/*
 * Checks that SetAttributesFromXml fills only [FromXml] members from XML attributes of the same
 * name, and that the required lookups throw when a name is missing.
 */
using System.Xml;
using Qualenia.Xml;
using Xunit;

public class XmlExtensionsTests
{
    public enum Mode { Easy, Hard }

    public class Target
    {
        [FromXml] public int count = 1;
        [FromXml] public Mode mode;
        [FromXml] public string Name { get; set; } = "unset";
        public int unmarked = 7;
    }

    static XmlElement Parse(string xml)
    {
        var doc = new XmlDocument();
        doc.LoadXml(xml);
        return doc.DocumentElement;
    }

    [Fact]
    public void MarkedMembersTakeTheirAttributesAndTheRestStay()
    {
        var t = new Target();
        // Name gets an empty value and keeps its default. unmarked has an attribute but no
        // [FromXml], so it stays 7.
        XmlExtensions.SetAttributesFromXml(t, Parse("<item count='3' mode='Hard' Name='' unmarked='9'/>"));
        Assert.Equal(3, t.count);
        Assert.Equal(Mode.Hard, t.mode);
        Assert.Equal("unset", t.Name);
        Assert.Equal(7, t.unmarked);
    }

    [Fact]
    public void RequiredElementsAndAttributesThatAreMissingThrow()
    {
        XmlElement e = Parse("<level><cutscene/></level>");
        Assert.Equal("cutscene", e.GetRequiredElement("cutscene").Name);
        Assert.ThrowsAny<System.Exception>(() => e.GetRequiredElement("story"));
        // The root element has no attributes, so this lookup fails.
        Assert.ThrowsAny<System.Exception>(() => e.GetRequiredAttribute("name"));
    }
}
