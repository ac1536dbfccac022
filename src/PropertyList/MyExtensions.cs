// Extension methods used across the game: NSString/NSNumber-style readers on plist values,
// NSMutableDictionary-style setters on PropertyBag, and a few view and render helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using BriroVia;
using Claunia.PropertyList;
using CocosSharp;
using Dictionaries;
using Fetchers;
using Flags;
using GameItems;
using Items;
using Nodes;

namespace ExtensionMethods
{
	internal static class MyExtensions
	{
		private static readonly Regex LeadingNumber = new Regex(@"^\s*[+-]?([0-9]+\.?[0-9]*|\.[0-9]+)([eE][+-]?[0-9]+)?", RegexOptions.CultureInvariant);

		// [a isEqualToString:b]: a null receiver is never equal.
		public static bool IsEqualToString(this string text, string other)
		{
			return text != null && string.Equals(text, other, StringComparison.Ordinal);
		}

		public static string Copy(this string text)
		{
			return text;
		}

		public static PropertyBag Copy(this PropertyBag bag)
		{
			return bag?.Copy();
		}

		// Numbers: not zero; strings: like NSString; missing: false; any other value (a list, a date, an object): true.
		public static bool BoolValue(this ValueFactory value)
		{
			if (value == null || value is Bread)
			{
				return false;
			}
			if (value is BoolFlag number)
			{
				return number.ToBool();
			}
			if (value is FetcherObject)
			{
				return StringBool(value.ToString());
			}
			return true;
		}

		public static bool BoolValue(this NSObject value)
		{
			if (value == null)
			{
				return false;
			}
			if (value is NSNumber number)
			{
				return number.ToBool();
			}
			if (value is NSString text)
			{
				return StringBool(text.Content);
			}
			return true;
		}

		public static int IntValue(this ValueFactory value)
		{
			if (value is BoolFlag number)
			{
				return (int)number.ToLong();
			}
			return (int)StringNumber(value);
		}

		public static float FloatValue(this ValueFactory value)
		{
			return (float)DoubleValue(value);
		}

		public static double DoubleValue(this ValueFactory value)
		{
			if (value is BoolFlag number)
			{
				return number.ToDouble();
			}
			return StringNumber(value);
		}

		// The text of a string or number; null for a missing value.
		public static string StringValue(this ValueFactory value)
		{
			return value?.ToString();
		}

		// [dict setObject:value forKey:key] (a string, DateTime, ... is wrapped); null removes the key.
		public static void SetObjectForKey(this PropertyBag bag, object value, string key)
		{
			if (value == null)
			{
				bag.Remove(key);
			}
			else
			{
				bag[key] = ValueFactory.FromObject(value);
			}
		}

		public static void SetValueForKey(this PropertyBag bag, object value, string key)
		{
			SetObjectForKey(bag, value, key);
		}

		// Adding the entries of no dictionary, or to no dictionary, does nothing, as in the iOS code.
		public static void AddEntriesFromDictionary(this PropertyBag bag, PropertyBag other)
		{
			if (bag == null || other == null)
			{
				return;
			}
			foreach (string key in other.Keys)
			{
				bag[key] = other[key];
			}
		}

		public static void RemoveAllObjects(this PropertyBag bag)
		{
			bag.Clear();
		}

		// The object, if one of the queued views shows it; null otherwise.
		public static DHObject FindObjectView(this Queue<ObjectView> queue, DHObject obj)
		{
			foreach (ObjectView view in queue)
			{
				if (view != null && view.Object == obj)
				{
					return view.Object;
				}
			}
			return null;
		}

		// Index of the very view (by reference), or -1.
		public static int FastIndexOf(this CCRawList<UiView> list, UiView view)
		{
			for (int i = 0; i < list.Count; i++)
			{
				if (ReferenceEquals(list[i], view))
				{
					return i;
				}
			}
			return -1;
		}

		// On the device, CocosSharp queues the drawing done between Begin() and End() and runs it with the
		// frame; ForceRender runs it at once, so the texture holds the picture before the caller uses or
		// reads it. The engine here draws nothing, so there is nothing waiting to be run.
		public static void ForceRender(this CCRenderTexture texture)
		{
		}

		// NSString boolValue: true when the text starts (after blanks, a sign and zeros) with Y, y, T, t or 1-9.
		private static bool StringBool(string text)
		{
			if (text == null)
			{
				return false;
			}
			foreach (char c in text)
			{
				if (char.IsWhiteSpace(c) || c == '+' || c == '-' || c == '0')
				{
					continue;
				}
				return c == 'Y' || c == 'y' || c == 'T' || c == 't' || (c >= '1' && c <= '9');
			}
			return false;
		}

		// NSString doubleValue: the number at the start of the text, 0 if there is none.
		private static double StringNumber(ValueFactory value)
		{
			if (!(value is FetcherObject) || value.ToString() == null)
			{
				return 0;
			}
			Match match = LeadingNumber.Match(value.ToString());
			double number;
			if (match.Success && double.TryParse(match.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
			{
				return number;
			}
			return 0;
		}
	}
}
