// Stand-in for Aspose.BarCode (not served): the licence holder; it only keeps the value, nothing reads it.
using System.IO;

namespace Aspose.BarCode
{
	public class License
	{
		public string LicenseName { get; private set; }

		public void SetLicense(string licenseName)
		{
			LicenseName = licenseName;
		}

		public void SetLicense(Stream stream)
		{
			using (var reader = new StreamReader(stream))
				LicenseName = reader.ReadToEnd();
		}
	}
}
