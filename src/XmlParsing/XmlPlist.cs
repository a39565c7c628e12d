/*
 * Reads a request plist into text and formatting, and writes reply plists. XmlPlistReader walks
 * the first dict, pairing each key element with the element after it, and fills a TextAttr whose
 * defaults are Arial, size 8, regular style, black text on white. XmlPlistWriter builds a UTF-8
 * plist in memory through a fixed call order: WriteStartPlist, WriteStartDict, the WritePair
 * calls, WriteEndDict, WriteEndPlist, then GetBytes.
 */
using System;
using System.Drawing;
using System.Xml;
using System.IO;
using System.Text;
using System.Globalization;
using System.Web;

namespace XmlParsing {
	/// <summary>
	/// Summary description for XmlPlist.
	/// </summary>
	public class TextAttr
	{
		/// <summary>
		/// BOLD, ITALIC and UNDERLINE each OR a flag into this field, so any combination can be
		/// set.
		/// </summary>
		public System.Drawing.FontStyle _style = FontStyle.Regular;
		public Color _bkColor;
		public Color _txtColor;
		public float _size = 8;
		public string _font = "Arial";

		public TextAttr(){
			_style = FontStyle.Regular;
			_bkColor = Color.FromArgb(255,255,255);
			_txtColor = Color.FromArgb(0,0,0);
		}
	}

	public class XmlPlistReader : IDisposable
	{	
		private XmlReaderSettings _settings;
		private XmlReader _xmlReader;
		private string _text = null;
		private TextAttr _txtAttr = null;

		// Text that is no hex gives back color unchanged, as a value of another length leaves it.
		private Color StringToColor(string hex, Color color){
			int r, g, b;

			try {
				// The caller passes the six characters after the leading '#'. For example,
				// "FF8000" gives r=255, g=128, b=0.
				r = int.Parse(hex.Substring(0,2),NumberStyles.AllowHexSpecifier);
				g = int.Parse(hex.Substring(2,2),NumberStyles.AllowHexSpecifier);
				b = int.Parse(hex.Substring(4,2),NumberStyles.AllowHexSpecifier);
			}catch (System.FormatException){
				return color;
			}

			return Color.FromArgb(r,g,b);
		}
		
		public XmlPlistReader(string xml){
			_settings = new XmlReaderSettings();
			_settings.IgnoreWhitespace = true;
			// Allowing a DTD lets a DOCTYPE line in the request parse without error, and the null
			// resolver keeps external DTDs from being fetched.
			_settings.ProhibitDtd = false;
			_settings.XmlResolver = null;
			StringReader sr = new StringReader(xml);
			_xmlReader = XmlReader.Create(sr,_settings);
		}
		
		public TextAttr GetAttributes(){
			return _txtAttr;
		}
		
		public string GetText(){
			return _text;
		}
		
		public bool Read(){
			// A fresh TextAttr on each Read keeps attributes from carrying over between calls.
			_txtAttr = new TextAttr();
			string key, val, name;
			try {
				// error [if not found]
				if(! _xmlReader.ReadToFollowing("dict")) return false;
				name = _xmlReader.Name;
				do {
					if(_xmlReader.NodeType == XmlNodeType.Element && name == "key"){
						// ReadInnerXml returns the key's content and moves to the next element, so
						// the second call reads the value. For example,
						// <key>TEXTSIZE</key><string>12</string> gives key "TEXTSIZE" and val
						// "12".
						key = _xmlReader.ReadInnerXml();
						val = _xmlReader.ReadInnerXml();
						if(key == "TEXT"){
							// ReadInnerXml returns escaped markup such as &amp;, so HtmlDecode
							// turns the entities back into characters.
							_text = HttpUtility.HtmlDecode(val);
						} else if (key == "TEXTFONT") {
							_txtAttr._font = HttpUtility.HtmlDecode(val);
						} else if (key == "TEXTSIZE") {
							try {
								// Convert.ToSingle parses with the current culture; text that
								// cannot be parsed sets the size to 0.
								_txtAttr._size = Convert.ToSingle(val);
							}catch (System.FormatException){
                                _txtAttr._size = 0;
							}
						} else if (key == "BOLD") {
							// Only the exact string "Yes" sets the flag; any other value leaves
							// the style unchanged.
							if(val == "Yes"){
								_txtAttr._style |= FontStyle.Bold;
							}
						} else if (key == "ITALIC"){
							if(val == "Yes"){
								_txtAttr._style |= FontStyle.Italic;
							}
						} else if (key == "UNDERLINE"){
							if(val == "Yes"){
								_txtAttr._style |= FontStyle.Underline;
							}
						} else if (key == "TEXTCOLOR"){
							// The value is expected as "#RRGGBB". Any other length keeps the
							// current color.
							if(val.Length == 7){
								_txtAttr._txtColor = StringToColor(val.Substring(1,6),_txtAttr._txtColor);
							}
						} else if (key == "TEXTBACKGROUNDCOLOR"){
							if(val.Length == 7){
								_txtAttr._bkColor = StringToColor(val.Substring(1,6),_txtAttr._bkColor);
							}
						}
					} else {
						// Non-key nodes advance the reader one node at a time. Reaching the end of
						// input without a closing dict returns false.
						if(! _xmlReader.Read()) return false;
					}
					// The loop stops when the reader reaches a node named dict again, which is the
					// closing tag.
					name = _xmlReader.Name;
				} while(name != "dict");
			} catch (XmlException) {
				return false;
			}
			return true;
		}
		/// <summary>
		/// IDisposable
		/// </summary>
		protected virtual void Dispose(bool b)
		{
			if(b)
			{
				_xmlReader.Close();
			}
			else
			{
			}
		}
	
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}		
	} // end Reader class
	
	public class XmlPlistWriter : IDisposable
	{
		private XmlWriter _xw;
		private MemoryStream _mem;
		
		public XmlPlistWriter(){
			_mem = new MemoryStream();
			XmlWriterSettings settings = new  XmlWriterSettings();
			settings.Indent = true;
			// The output is indented with "\n" line breaks, keeps the XML declaration, and is
			// written as UTF-8 without a byte order mark.
			settings.NewLineChars = "\n";
			settings.OmitXmlDeclaration = false;
			settings.NewLineOnAttributes = false;
			settings.Encoding = new UTF8Encoding(false);
			_xw = XmlWriter.Create(_mem,settings);
		}
				
		public void WriteStartPlist(){
			_xw.WriteStartDocument();
			_xw.WriteStartElement("plist");
			_xw.WriteAttributeString("version","1.0");
		}
		public void WriteEndPlist(){
			_xw.WriteEndElement();
			_xw.WriteEndDocument();
			// The flush pushes the written XML into _mem so that GetBytes sees it.
			_xw.Flush();
		}

		public void WriteStartDict(){
			_xw.WriteStartElement("dict");
		}

		public void WriteEndDict(){
			_xw.WriteEndElement();
		}

		public void WritePair(string key, string  value){
			_xw.WriteElementString("key",key);
			// Every value is written as a string element, numbers included; for example, WIDTH 100
			// becomes <string>100</string>.
			_xw.WriteElementString("string",value);	
		}
		
		public byte[] GetBytes(){
			// ToArray copies everything written so far, so call it after WriteEndPlist.
			return _mem.ToArray();
		}
		
		/// <summary>
		/// IDisposable
		/// </summary>
		protected virtual void Dispose(bool b)
		{
			if(b)
			{
				_xw.Close();
			}
			else
			{
			}
		}
	
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}		
	} // end Writer class

}
