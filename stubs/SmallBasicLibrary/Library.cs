// Stand-in for Small Basic's library (SmallBasicLibrary.dll), which no registry serves: only the members
// that VuSb calls.
using System;
using System.Globalization;

namespace Microsoft.SmallBasic.Library
{
	/// <summary>Marks a class whose static members a Small Basic program can call.</summary>
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class SmallBasicTypeAttribute : Attribute
	{
	}

	/// <summary>A value of a Small Basic program: a text or a number, kept as its text.</summary>
#pragma warning disable 660, 661 // compared as numbers only
	public struct Primitive
	{
		readonly string text;

		public Primitive(string text) { this.text = text; }

		public Primitive(double number) { text = number.ToString(CultureInfo.InvariantCulture); }

		/// <summary>The value as a number: 0 for a text that is not one.</summary>
		double Number => double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double number) ? number : 0;

		public override string ToString() => text ?? "";

		public static implicit operator Primitive(int number) => new Primitive(number);
		public static implicit operator Primitive(double number) => new Primitive(number);
		public static implicit operator Primitive(string text) => new Primitive(text);
		public static implicit operator string(Primitive value) => value.ToString();

		public static Primitive operator -(Primitive value) => -value.Number;
		public static bool operator <(Primitive a, Primitive b) => a.Number < b.Number;
		public static bool operator >(Primitive a, Primitive b) => a.Number > b.Number;
		public static bool operator ==(Primitive a, Primitive b) => a.Number == b.Number;
		public static bool operator !=(Primitive a, Primitive b) => a.Number != b.Number;
	}
}
