// Plist value library: reading plists (XML, binary, ASCII/GNUstep; the format is detected by the
// plist-cil parser) into ValueFactory trees, and writing trees as XML or binary plists.
using System;
using System.IO;
using System.Text;
using Claunia.PropertyList;
using Collections2;
using Dictionaries;
using Fetchers;
using Flags;
using GameItems;
using Items;
using PlistValues;
using Timestamps;

namespace Serialization
{
	internal static class Serializer
	{
		public static ValueFactory Deserialize(byte[] data)
		{
			return FromPlist(PropertyListParser.Parse(data));
		}

		public static ValueFactory Deserialize(Stream stream)
		{
			return FromPlist(PropertyListParser.Parse(stream));
		}

		public static ValueFactory ReadFromBytes(byte[] data)
		{
			return Deserialize(data);
		}

		public static ValueFactory ReadFromStream(Stream stream)
		{
			return Deserialize(stream);
		}

		internal static string WriteXml(ValueFactory root)
		{
			StringBuilder xml = new StringBuilder();
			xml.Append("<?xml version=\"1.0\" encoding=\"UTF-8\"?>").Append(ValueFactory.NEWLINE);
			xml.Append("<!DOCTYPE plist PUBLIC \"-//Apple//DTD PLIST 1.0//EN\" \"http://www.apple.com/DTDs/PropertyList-1.0.dtd\">").Append(ValueFactory.NEWLINE);
			xml.Append("<plist version=\"1.0\">").Append(ValueFactory.NEWLINE);
			root.ToXml(xml, 0);
			xml.Append(ValueFactory.NEWLINE).Append("</plist>").Append(ValueFactory.NEWLINE);
			return xml.ToString();
		}

		internal static byte[] WriteBinary(ValueFactory root)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new BinaryOutput(stream).Write(root);
				return stream.ToArray();
			}
		}

		// plist-cil's object tree to ours; a null (the binary null object) is Bread, and is left out of a dictionary.
		private static ValueFactory FromPlist(NSObject value)
		{
			switch (value)
			{
				case null:
					return Bread.Instance;
				case NSDictionary dictionary:
					PropertyBag bag = new PropertyBag(dictionary.Count);
					foreach (System.Collections.Generic.KeyValuePair<string, NSObject> entry in dictionary)
					{
						if (entry.Value != null)
						{
							bag[entry.Key] = FromPlist(entry.Value);
						}
					}
					return bag;
				case NSArray array:
					ObjectList list = new ObjectList(array.Count);
					foreach (NSObject item in array)
					{
						list.Add(FromPlist(item));
					}
					return list;
				case NSSet set:
					ObjectList members = new ObjectList(set.Count);
					foreach (NSObject item in set.AllObjects())
					{
						members.Add(FromPlist(item));
					}
					return members;
				case NSString text:
					return new FetcherObject(text.Content);
				case NSNumber number:
					if (number.isBoolean())
					{
						return new BoolFlag(number.ToBool());
					}
					if (number.isInteger())
					{
						return new BoolFlag(number.ToLong());
					}
					return new BoolFlag(number.ToDouble());
				case NSDate date:
					return new TimeStamp(date.Date.Kind == DateTimeKind.Local ? date.Date.ToUniversalTime() : DateTime.SpecifyKind(date.Date, DateTimeKind.Utc));
				case NSData data:
					return new DataValue(data.Bytes);
				case UID uid:
					return new BoolFlag((long)uid.ToUInt64());
				default:
					throw new FormatException("Unknown plist object " + value.GetType().Name + ".");
			}
		}
	}
}
