/*
 * Treats a license policy as production only when its product family is Enterprise or
 * StandardProduction. Every other family gives false.
 */
namespace TorveNor.LicensingCore
{
	public static class LicensePolicyExtensions
	{
		public static bool IsProductionEnvironment(this ILicensePolicy policy)
		{
			var productFamily = policy.GetProductFamily();
			return productFamily == ProductFamily.Enterprise || productFamily == ProductFamily.StandardProduction;
		}
	}
}
