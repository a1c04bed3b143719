using System;
using TorveNor.Utilities;
using Xunit;

namespace TorveNor.Tests
{
	public class ServicesHolderTests
	{
		private class ServiceWithoutContract { }

		/// <summary>
		/// A service without a contract of its own (GetService(() => new X()), as most services'
		/// Instance does) is made once and kept; an instance that is not of the named type is refused.
		/// </summary>
		[Fact]
		public void AServiceIsKeptByItsClassWhenItHasNoContract()
		{
			ServiceWithoutContract first = ServicesHolder.GetService(() => new ServiceWithoutContract());

			Assert.Same(first, ServicesHolder.GetService(() => new ServiceWithoutContract()));
			Assert.Throws<LoggedException>(() => ServicesHolder.RegisterService(typeof(ServiceWithoutContract), new object()));
		}
	}
}
