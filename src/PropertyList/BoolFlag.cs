// Plist value library: a number or a boolean (<integer>, <real>, <true/>/<false/>).
using System;
using System.Globalization;
using System.Text;
using GameItems;
using Serialization;

namespace Flags
{
	internal class BoolFlag : ValueFactory
	{
		private enum Kind
		{
			Boolean,
			Integer,
			Real
		}

		private readonly Kind kind;
		private readonly long integerValue;
		private readonly double realValue;

		public BoolFlag(bool value)
		{
			kind = Kind.Boolean;
			integerValue = value ? 1 : 0;
			realValue = integerValue;
		}

		public BoolFlag(int value)
			: this((long)value)
		{
		}

		public BoolFlag(long value)
		{
			kind = Kind.Integer;
			integerValue = value;
			realValue = value;
		}

		public BoolFlag(double value)
		{
			kind = Kind.Real;
			integerValue = double.IsNaN(value) ? 0 : (long)value;
			realValue = value;
		}

		internal bool ToBool()
		{
			return kind == Kind.Real ? realValue != 0 : integerValue != 0;
		}

		internal long ToLong()
		{
			return integerValue;
		}

		internal double ToDouble()
		{
			return realValue;
		}

		public override object Unwrap()
		{
			switch (kind)
			{
				case Kind.Boolean:
					return integerValue != 0;
				case Kind.Integer:
					return integerValue;
				default:
					return realValue;
			}
		}

		public override string ToString()
		{
			switch (kind)
			{
				case Kind.Boolean:
				case Kind.Integer:
					return integerValue.ToString(CultureInfo.InvariantCulture);
				default:
					return realValue.ToString("R", CultureInfo.InvariantCulture);
			}
		}

		public override bool Equals(ValueFactory other)
		{
			BoolFlag number = other as BoolFlag;
			if (number == null)
			{
				return false;
			}
			if (kind != Kind.Real && number.kind != Kind.Real)
			{
				return integerValue == number.integerValue;
			}
			return realValue == number.realValue;
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			Indent(xml, level);
			switch (kind)
			{
				case Kind.Boolean:
					xml.Append(integerValue != 0 ? "<true/>" : "<false/>");
					break;
				case Kind.Integer:
					xml.Append("<integer>").Append(ToString()).Append("</integer>");
					break;
				default:
					xml.Append("<real>").Append(ToString()).Append("</real>");
					break;
			}
		}

		internal override void ToBinary(BinaryOutput output)
		{
			switch (kind)
			{
				case Kind.Boolean:
					output.WriteByte(integerValue != 0 ? 0x09 : 0x08);
					break;
				case Kind.Integer:
					output.WriteInteger(integerValue);
					break;
				default:
					output.WriteByte(0x23);
					output.WriteDouble(realValue);
					break;
			}
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			Indent(ascii, level);
			if (kind == Kind.Boolean)
			{
				ascii.Append(integerValue != 0 ? "YES" : "NO");
			}
			else
			{
				ascii.Append(ToString());
			}
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			Indent(ascii, level);
			switch (kind)
			{
				case Kind.Boolean:
					ascii.Append(integerValue != 0 ? "<*BY>" : "<*BN>");
					break;
				case Kind.Integer:
					ascii.Append("<*I").Append(ToString()).Append('>');
					break;
				default:
					ascii.Append("<*R").Append(PlainDecimal(ToString())).Append('>');
					break;
			}
		}

		// The GNUstep reader takes no exponent, so 1.5E-07 is written 0.00000015.
		private static string PlainDecimal(string number)
		{
			int exponentAt = number.IndexOf('E');
			if (exponentAt < 0)
			{
				return number;
			}
			int exponent = int.Parse(number.Substring(exponentAt + 1), CultureInfo.InvariantCulture);
			string mantissa = number.Substring(0, exponentAt);
			string sign = "";
			if (mantissa.StartsWith("-", StringComparison.Ordinal))
			{
				sign = "-";
				mantissa = mantissa.Substring(1);
			}
			int dot = mantissa.IndexOf('.');
			string digits = mantissa.Replace(".", "");
			int point = (dot < 0 ? mantissa.Length : dot) + exponent;
			if (point <= 0)
			{
				return sign + "0." + new string('0', -point) + digits;
			}
			if (point >= digits.Length)
			{
				return sign + digits + new string('0', point - digits.Length);
			}
			return sign + digits.Substring(0, point) + "." + digits.Substring(point);
		}
	}
}
