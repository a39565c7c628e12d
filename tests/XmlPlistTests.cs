/*
 * Exercises XmlPlistReader on a full request, on malformed values and on plists it must reject.
 * Also checks that XmlPlistWriter's bytes end at the closing plist tag.
 */
using System.Drawing;
using Xunit;
using XmlParsing;

namespace EggplantTIS.Tests
{
	public class XmlPlistTests
	{
		[Fact]
		public void ReadsTextAndAttributes()
		{
			// The text holds escaped &lt; and &amp;, which GetText must return decoded.
			XmlPlistReader plist = new XmlPlistReader("<plist version=\"1.0\"><dict>"
				+ "<key>TEXT</key><string>a &lt; b &amp; c</string><key>TEXTFONT</key><string>Serif</string>"
				+ "<key>TEXTSIZE</key><string>12.5</string><key>BOLD</key><string>Yes</string>"
				+ "<key>ITALIC</key><string>No</string><key>UNDERLINE</key><string>Yes</string>"
				+ "<key>TEXTCOLOR</key><string>#FF8000</string><key>TEXTBACKGROUNDCOLOR</key><string>#0000FF</string>"
				+ "</dict></plist>");
			Assert.True(plist.Read());
			TextAttr attr = plist.GetAttributes();
			Assert.Equal("a < b & c", plist.GetText());
			Assert.Equal("Serif", attr._font);
			Assert.Equal(12.5f, attr._size);
			// BOLD and UNDERLINE are Yes and ITALIC is No, so only those two flags are set.
			Assert.Equal(FontStyle.Bold | FontStyle.Underline, attr._style);
			// #FF8000 splits into red FF=255, green 80=128 and blue 00=0.
			Assert.Equal(Color.FromArgb(255, 128, 0).ToArgb(), attr._txtColor.ToArgb());
			Assert.Equal(Color.FromArgb(0, 0, 255).ToArgb(), attr._bkColor.ToArgb());
		}

		[Fact]
		public void MalformedValuesAreNotTaken()
		{
			XmlPlistReader plist = new XmlPlistReader("<plist version=\"1.0\"><dict><key>TEXT</key><string>x</string>"
				+ "<key>TEXTSIZE</key><string>big</string><key>TEXTCOLOR</key><string>FF0000</string>"
				+ "<key>TEXTBACKGROUNDCOLOR</key><string>#GGHHII</string></dict></plist>");
			Assert.True(plist.Read());
			// Each bad value leaves its default: size 0 for "big", black for a colour without #,
			// and white for non-hex digits.
			Assert.Equal(0f, plist.GetAttributes()._size);
			Assert.Equal(Color.Black.ToArgb(), plist.GetAttributes()._txtColor.ToArgb());
			Assert.Equal(Color.White.ToArgb(), plist.GetAttributes()._bkColor.ToArgb());
		}

		[Fact]
		public void WrittenPlistIsOnlyItsBytes()
		{
			XmlPlistWriter plist = new XmlPlistWriter();
			plist.WriteStartPlist();
			plist.WriteStartDict();
			plist.WritePair("STATUS", "Success");
			plist.WriteEndDict();
			plist.WriteEndPlist();
			// An ordinal EndsWith on the decoded bytes fails if anything, even a trailing zero
			// byte, follows the closing tag.
			Assert.EndsWith("</plist>", System.Text.Encoding.UTF8.GetString(plist.GetBytes()), System.StringComparison.Ordinal);
		}

		[Fact]
		public void PlistWithoutDictIsNotRead()
		{
			// Read returns false rather than throwing, both for a plist without a dict and for
			// input that is not XML.
			Assert.False(new XmlPlistReader("<plist version=\"1.0\"><array/></plist>").Read());
			Assert.False(new XmlPlistReader("not xml").Read());
		}
	}
}
