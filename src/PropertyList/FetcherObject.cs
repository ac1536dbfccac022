// Plist value library: a string (<string>).
using System.Text;
using GameItems;
using Serialization;

namespace Fetchers
{
	internal class FetcherObject : ValueFactory
	{
		// null stands for "no string" (DHObject.DiffSave stores WhereHolding's null this way): it reads as
		// null and, having no plist form, is written like Bread.
		private readonly string content;

		public FetcherObject(string content)
		{
			this.content = content;
		}

		public override string ToString()
		{
			return content;
		}

		public override object Unwrap()
		{
			return content;
		}

		public override bool Equals(ValueFactory other)
		{
			FetcherObject text = other as FetcherObject;
			return text != null && text.content == content;
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			if (content == null)
			{
				return;
			}
			Indent(xml, level);
			xml.Append("<string>");
			AppendXmlText(xml, content);
			xml.Append("</string>");
		}

		internal override void ToBinary(BinaryOutput output)
		{
			if (content != null)
			{
				output.WriteString(content);
			}
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			if (content == null)
			{
				return;
			}
			Indent(ascii, level);
			AppendQuoted(ascii, content);
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			ToASCII(ascii, level);
		}

		// Text of a <string> or <key> element. A carriage return is written as a character reference,
		// since an XML reader turns a bare one into a line feed.
		internal static void AppendXmlText(StringBuilder xml, string text)
		{
			foreach (char c in text)
			{
				switch (c)
				{
					case '&':
						xml.Append("&amp;");
						break;
					case '<':
						xml.Append("&lt;");
						break;
					case '>':
						xml.Append("&gt;");
						break;
					case '\r':
						xml.Append("&#13;");
						break;
					default:
						xml.Append(c);
						break;
				}
			}
		}

		// A quoted string of the text formats. Characters past ASCII are written as they are: the
		// plist-cil reader decodes them from UTF-8 but garbles \U escapes above 0x7f.
		internal static void AppendQuoted(StringBuilder ascii, string text)
		{
			ascii.Append('"');
			foreach (char c in text)
			{
				switch (c)
				{
					case '"':
						ascii.Append("\\\"");
						break;
					case '\\':
						ascii.Append("\\\\");
						break;
					case '\n':
						ascii.Append("\\n");
						break;
					case '\r':
						ascii.Append("\\r");
						break;
					case '\t':
						ascii.Append("\\t");
						break;
					case '\b':
						ascii.Append("\\b");
						break;
					default:
						if (c < ' ')
						{
							ascii.Append("\\U").Append(((int)c).ToString("x4"));
						}
						else
						{
							ascii.Append(c);
						}
						break;
				}
			}
			ascii.Append('"');
		}
	}
}
