// Plist value library: a point. A plist has no point type, so it is written as the dictionary
// { x = ...; y = ...; } and reads back as a PropertyBag (DHObject.LoadPoint reads it that way).
using System.Text;
using CocosSharp;
using Dictionaries;
using GameItems;
using Serialization;

namespace PointModels
{
	internal class PointObject : ValueFactory
	{
		private readonly CCPoint point;
		private readonly PropertyBag fields = new PropertyBag(2);

		public PointObject(CCPoint point)
		{
			this.point = point;
			fields["x"] = FromFloat(point.X);
			fields["y"] = FromFloat(point.Y);
		}

		public CCPoint GetPoint()
		{
			return point;
		}

		public override object Unwrap()
		{
			return point;
		}

		public override bool Equals(ValueFactory other)
		{
			PointObject pointObject = other as PointObject;
			return pointObject != null && pointObject.point.X == point.X && pointObject.point.Y == point.Y;
		}

		internal override void ToXml(StringBuilder xml, int level)
		{
			fields.ToXml(xml, level);
		}

		internal override void AssignIDs(BinaryOutput output)
		{
			if (output.AssignID(this))
			{
				fields.AssignEntryIDs(output);
			}
		}

		internal override void ToBinary(BinaryOutput output)
		{
			fields.ToBinary(output);
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
			fields.ToASCII(ascii, level);
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
			fields.ToASCIIGnuStep(ascii, level);
		}
	}
}
