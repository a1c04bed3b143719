/*
 * Enumerates charge models: charge back, included or no cost.
 */
namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{	
	public enum ChargeModel {
		ChargeBack,
		Included,
		NoCost,
	}
}
