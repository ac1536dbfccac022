// Plist value library: the "no value" object. PropertyBag returns it for a missing key; it reads as
// 0, false or null, counts as an empty list, and is left out when a dictionary is written.
using System;
using System.Collections.Generic;
using System.Text;
using Collections2;
using GameItems;
using Serialization;

namespace Items
{
	internal sealed class Bread : ValueFactory
	{
		internal static readonly Bread Instance = new Bread();

		private Bread()
		{
		}

		public override int Count
		{
			get { return 0; }
		}

		public override ValueFactory this[int index]
		{
			get { throw new ArgumentOutOfRangeException(nameof(index)); }
		}

		public override IEnumerator<ValueFactory> GetEnumerator()
		{
			yield break;
		}

		public override ObjectList Copy()
		{
			return new ObjectList();
		}

		public override object Unwrap()
		{
			return null;
		}

		public override string ToString()
		{
			return null;
		}

		public override bool Equals(ValueFactory other)
		{
			return other is Bread;
		}

		// Bread has no form in a plist: its writers write nothing, so a dictionary leaves the key out,
		// an array writes an empty string in its place, and the binary writer puts a null there.
		internal override void ToXml(StringBuilder xml, int level)
		{
		}

		internal override void ToBinary(BinaryOutput output)
		{
		}

		internal override void ToASCII(StringBuilder ascii, int level)
		{
		}

		internal override void ToASCIIGnuStep(StringBuilder ascii, int level)
		{
		}
	}
}
