// ReSharper disable UnusedAutoPropertyAccessor.Global
// ReSharper disable InconsistentNaming

using TorveNor;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Design
{
	/// <summary>
	/// Plain data holder with settable properties. Address and Addresses are separate properties,
	/// so setting one does not fill the other.
	/// </summary>
	public class Person
	{
		public string Name { get; set; }
		public Address[] Addresses { get; set; }
		public Address Address { get; set; }
		public bool CoolPerson { get; set; }
		public int Age { get; set; }
	}

	/// <summary>
	/// Holds only a city name.
	/// </summary>
	public class Address
	{
		public string City { get; set; }
	}
}
