// Plist value library: a date (<date>).
using System;
using System.Globalization;
using System.Text;
using Claunia.PropertyList;
using GameItems;
using Serialization;

namespace Timestamps
{
	internal class TimeStamp : ValueFactory
	{
		// Plist dates count seconds from 2001-01-01 00:00:00 UTC.
		private static readonly DateTime ReferenceDate = new DateTime(2001, 1, 1, 0, 0, 0, DateTimeKind.Utc);

		private readonly DateTime date;

		public TimeStamp(DateTime date)
		{
			this.date = date;
		}

		public DateTime ToDateTime()
		{
			return date;
		}

		public DateTime TimeValue()
		{
			return ToDateTime();
		}

		public DateTime GetDateTime()
		{
			return ToDateTime();
		}

		// Seconds since the plist reference date, for ordering two stamps.
		public double GetTime()
		{
			return (Utc() - ReferenceDate).TotalSeconds;
		}

		public override object Unwrap()
		{
			return date;
		}

		public override string ToString()
		{
			return Utc().ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + " +0000";
		}

		public override bool Equals(ValueFactory other)
		{
			TimeStamp stamp = other as TimeStamp;
			return stamp != null && stamp.Utc() == Utc();
		}

		// A date with no kind is taken as UTC.
		private DateTime Utc()
		{
			return date.Kind == DateTimeKind.Local ? date.ToUniversalTime() : DateTime.SpecifyKind(date, DateTimeKind.Utc);
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			Indent(xml, level);
			xml.Append("<date>").Append(NSDate.MakeDateString(Utc())).Append("</date>");
		}

		internal override void ToBinary(BinaryOutput output)
		{
			output.WriteByte(0x33);
			output.WriteDouble(GetTime());
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			Indent(ascii, level);
			ascii.Append('"').Append(NSDate.MakeDateString(Utc())).Append('"');
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			Indent(ascii, level);
			ascii.Append("<*D").Append(ToString()).Append('>');
		}
	}
}
