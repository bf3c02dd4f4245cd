/*
 * Builds ReferTag entries through the public static XmlParser, with the type looked up by name in
 * the ConfigInfo assembly. It then checks that reading and writing reach the right place: an XPath
 * node of an XML file, or a key under a section of an INI file. The one test works in a fresh
 * temporary folder that is deleted whatever the outcome.
 */
using System;
using System.IO;
using System.Reflection;
using System.Xml;
using AlneTia.DorbeRex.DENCFGEU;
using Xunit;

namespace DENCFGEU.Tests
{
    /// <summary>The Refer entries that the preview reads and Save writes: a node of an XML file, a key of an INI file.</summary>
    public class ReferTagTests
    {
        private static object Refer(string data)
        {
            XmlDocument doc = new XmlDocument();
            // Wraps the given Data children in a Refer element with ID 1.
            doc.LoadXml("<Refer ID='1'><Data>" + data + "</Data></Refer>");
            Type type = typeof(ConfigInfo).Assembly.GetType("AlneTia.DorbeRex.DENCFGEU.ReferTag");
            return type.GetMethod("XmlParser").Invoke(null, new object[] { doc.DocumentElement });
        }

        private static string Read(object refer)
        {
            return (string)refer.GetType().GetMethod("ReadSettingData").Invoke(refer, null);
        }

        private static void Write(object refer, string value)
        {
            refer.GetType().GetMethod("WriteSettingData").Invoke(refer, new object[] { value });
        }

        [Fact]
        public void ReadsAndWritesTheXmlNodeOrTheKeyInItsIniSection()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            try
            {
                string xml = Path.Combine(dir, "t.xml");
                File.WriteAllText(xml, "<A>\n  <B>one</B>\n  <C>x</C>\n</A>");
                object node = Refer("<File>" + xml + "</File><XPath>A/B</XPath>");
                Assert.Equal("one", Read(node));
                Write(node, "three");
                // The write keeps the sibling node and the line break and indent between them.
                Assert.Contains("<B>three</B>\n  <C>x</C>", File.ReadAllText(xml));

                string ini = Path.Combine(dir, "t.ini");
                File.WriteAllText(ini, "[S1]\nKey=one\n[S2]\nkey = two\n");
                // Section and key differ in letter case from the file, and the file has spaces
                // around '='; both must still match.
                object key = Refer("<File>" + ini + "</File><Section>s2</Section><Key>KEY</Key>");
                Assert.Equal("two", Read(key));
                Write(key, "four");
                // The write keeps the other section, replaces the line with no spaces, and uses
                // the key's letter case from the entry.
                Assert.Equal(new[] { "[S1]", "Key=one", "[S2]", "KEY=four" }, File.ReadAllLines(ini));

                object missing = Refer("<File>" + ini + "</File><Section>S1</Section><Key>Other</Key>");
                Assert.Null(Read(missing));
                // A key the section lacks reads as null; writing it throws, and reflection wraps
                // that in TargetInvocationException.
                Assert.Throws<TargetInvocationException>(() => Write(missing, "x"));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
