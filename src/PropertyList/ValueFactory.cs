// Plist value library: the base of every value read from or written to a property list
// (dictionary, array, string, number, date, data, point, the "no value" Bread) and of the game
// classes stored in plists (DHObject, Room2, TouchTracker, SketchLayer).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using Collections2;
using Fetchers;
using Flags;
using Items;
using PlistValues;
using Serialization;
using Timestamps;

namespace GameItems
{
	internal abstract class ValueFactory
	{
		internal const string NEWLINE = "\n";

		public static ValueFactory FromBool(bool value)
		{
			return new BoolFlag(value);
		}

		public static ValueFactory FromLong(long value)
		{
			return new BoolFlag(value);
		}

		public static ValueFactory FromInt(int value)
		{
			return new BoolFlag(value);
		}

		public static ValueFactory FromDouble(double value)
		{
			return new BoolFlag(value);
		}

		public static ValueFactory FromFloat(float value)
		{
			// through the shortest text of the float, so 0.1f is stored as 0.1 and not 0.10000000149011612
			return new BoolFlag(double.Parse(value.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
		}

		public static ValueFactory FromNumber(double value)
		{
			return FromDouble(value);
		}

		public static ValueFactory NumberValue(double value)
		{
			return FromDouble(value);
		}

		public static ValueFactory Box(long value)
		{
			return FromLong(value);
		}

		public static ValueFactory FromString(string value)
		{
			return value == null ? Bread.Instance : new FetcherObject(value);
		}

		public static ValueFactory FromBytes(byte[] value)
		{
			return value == null ? Bread.Instance : new DataValue(value);
		}

		public static ValueFactory ObjectWithTime(DateTime? value)
		{
			return value.HasValue ? new TimeStamp(value.Value) : Bread.Instance;
		}

		// Wraps a CLR value: values stay as they are, null becomes Bread.
		public static ValueFactory FromObject(object value)
		{
			switch (value)
			{
				case null:
					return Bread.Instance;
				case ValueFactory plistValue:
					return plistValue;
				case string text:
					return new FetcherObject(text);
				case bool flag:
					return new BoolFlag(flag);
				case DateTime date:
					return new TimeStamp(date);
				case byte[] bytes:
					return new DataValue(bytes);
				case float single:
					return FromFloat(single);
				case double real:
					return new BoolFlag(real);
				case int integer:
					return new BoolFlag(integer);
				case long integer:
					return new BoolFlag(integer);
				default:
					throw new ArgumentException("Cannot store a " + value.GetType().FullName + " in a property list.", nameof(value));
			}
		}

		// A single value answers like a list holding just itself (DHObject.GetObjectsOn returns either
		// the list of held objects or the one held object). ObjectList overrides these, PropertyBag
		// counts its entries, Bread is an empty list.
		public virtual int Count
		{
			get { return 1; }
		}

		public virtual ValueFactory this[int index]
		{
			get
			{
				if (index != 0)
				{
					throw new ArgumentOutOfRangeException(nameof(index));
				}
				return this;
			}
			set
			{
				throw new NotSupportedException(GetType().Name + " is not a list.");
			}
		}

		public virtual IEnumerator<ValueFactory> GetEnumerator()
		{
			yield return this;
		}

		public virtual ObjectList Copy()
		{
			return new ObjectList(new ValueFactory[] { this });
		}

		// Containers copy themselves and their containers; everything else is shared.
		public virtual ValueFactory DeepCopy()
		{
			return this;
		}

		// The CLR value behind a plist value (string, bool/long/double, DateTime, byte[]; null for Bread);
		// containers and game objects return themselves.
		public virtual object Unwrap()
		{
			return this;
		}

		public object ToObject()
		{
			return Unwrap();
		}

		public object UnwrapValue()
		{
			return Unwrap();
		}

		public object GetUnderlying()
		{
			return Unwrap();
		}

		public object AsObj()
		{
			return Unwrap();
		}

		public object AsObject()
		{
			return Unwrap();
		}

		public object UnboxValue()
		{
			return Unwrap();
		}

		public object ToNullableValue()
		{
			return Unwrap();
		}

		public object GetOrderKey()
		{
			return Unwrap();
		}

		public object GetUnwrapped()
		{
			return Unwrap();
		}

		// null for Bread (a missing value), the value itself otherwise.
		public ValueFactory ValueOrNull()
		{
			return this is Bread ? null : this;
		}

		public abstract bool Equals(ValueFactory other);

		// A missing value (Bread) compares equal to null, as nil does: `dict[key] == null` tests for a missing key.
		// Otherwise values compare by reference.
		public static bool operator ==(ValueFactory a, ValueFactory b)
		{
			return ReferenceEquals(a is Bread ? null : a, b is Bread ? null : b);
		}

		public static bool operator !=(ValueFactory a, ValueFactory b)
		{
			return !(a == b);
		}

		internal abstract void ToXml(StringBuilder xml, int level);

		// Gives this value (and, for containers, everything below it) an object number in the binary plist.
		internal virtual void AssignIDs(BinaryOutput output)
		{
			output.AssignID(this);
		}

		internal abstract void ToBinary(BinaryOutput output);

		internal abstract void ToASCII(StringBuilder ascii, int level);

		internal abstract void ToASCIIGnuStep(StringBuilder ascii, int level);

		internal static void Indent(StringBuilder text, int level)
		{
			text.Append('\t', level);
		}

		// Writes a value into its own buffer (so a container can place it inline and can tell a value
		// that wrote nothing, like Bread or a game object without a plist form).
		internal static string Render(ValueFactory value, int level, Action<ValueFactory, StringBuilder, int> write)
		{
			StringBuilder text = new StringBuilder();
			write(value, text, level);
			return text.ToString();
		}
	}
}
