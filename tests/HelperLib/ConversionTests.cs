/*
 * Checks the HelperLib string and XML extension helpers and the ValueConverter encoders, then
 * round-trips text and files through the salt-and-password encryption. Each assertion pins one
 * conversion rule, so a failing line shows which rule changed.
 */
using System;
using System.IO;
using System.Xml;
using HelperLib.Conversion;
using HelperLib.Extensions;
using Xunit;

namespace BackEnd.Tests.HelperLib
{
    public class ConversionTests
    {
        [Fact]
        public void ConversionsReadProjectValues()
        {
            var doc = new XmlDocument();
            doc.LoadXml("<Connection Trusted='Yes' Server='s1' Missing='NULL_VALUE'/>");
            XmlNode node = doc.DocumentElement;
            Assert.True(node.Attr("Trusted").C2Bool());
            Assert.False("No".C2Bool());
            Assert.Equal("s1", node.Attr("Server"));
            // The attribute exists but holds the NULL_VALUE marker, and Attr reads that marker
            // back as an empty string.
            Assert.Equal(string.Empty, node.Attr("Missing"));
            Assert.Equal(12, "12".C2Int());
            Assert.Equal(string.Empty, ((object)null).C2Str());
            Assert.Equal("a‘b", "a'b".C2StrDBSafe());
            Assert.Equal(new DateTime(2020, 1, 2), "2020-01-02".DateParse("yyyy-MM-dd"));
            // A string that does not fit the format gives null rather than an exception.
            Assert.Null("02/01/2020".DateParse("yyyy-MM-dd"));
            Assert.Equal("say \\\"hi\\\"", "say \"hi\"".JSEncode());
            Assert.Equal("\"say\"", ValueConverter.JSEncode("say"));
            // A string equal to NullDBNull encodes as a bare JavaScript null. It is built with new
            // string, so the check matches by value and not by the interned literal.
            Assert.Equal("null", ValueConverter.JSEncode(new string("NullDBNull".ToCharArray())));
            // With the flag set, a DateTime becomes a JavaScript Date constructor with a
            // zero-based month, so January 2 gives month 0.
            Assert.Equal("new Date(2020, 0, 2, 13, 4, 5, 0)", ValueConverter.JSEncode(new DateTime(2020, 1, 2, 13, 4, 5), true));
            Assert.Equal("\"it\\u0027s\"", ValueConverter.JsonDataEncode("it's"));
            Assert.Equal("it&apos;s", ValueConverter.XmlEncode("it's", true));
            Assert.Equal("café", ValueConverter.ToObject<string>(ValueConverter.ToByteArray("café")));
            Assert.Equal(0, ValueConverter.Deserialize<int>("not serialized"));
        }

        [Fact]
        public void EncryptFileRoundTripsAndAWrongPasswordGivesNothing()
        {
            // A GUID-named temp folder keeps runs apart. It is removed at the end only when every
            // assertion before it passes.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string plain = Path.Combine(dir, "plain.xml"), enc = Path.Combine(dir, "enc"), back = Path.Combine(dir, "back.xml");
            File.WriteAllText(plain, "<DataSet>some rows</DataSet>");

            ValueConverter.EncryptFile(plain, enc, "salt-of-test", "pass");
            Assert.NotEqual(File.ReadAllBytes(plain), File.ReadAllBytes(enc));
            ValueConverter.DecryptFile(enc, back, "salt-of-test", "pass");
            Assert.Equal("<DataSet>some rows</DataSet>", File.ReadAllText(back));

            // A wrong password makes DecryptFileToStream return null instead of throwing, while
            // encrypting a source file that does not exist does throw.
            Assert.Null(ValueConverter.DecryptFileToStream(enc, "salt-of-test", "wrong"));
            Assert.ThrowsAny<Exception>(() => ValueConverter.EncryptFile(Path.Combine(dir, "missing.xml"), enc, "salt-of-test", "pass"));
            Assert.Equal("naïve café", ValueConverter.Decrypt(ValueConverter.Encrypt("naïve café", "salt-of-test", "pass"), "salt-of-test", "pass"));
            // Text that is not valid base64 decrypts to an empty string.
            Assert.Equal(string.Empty, ValueConverter.QSDecrypt("not base64!"));
            Directory.Delete(dir, true);
        }
    }
}
