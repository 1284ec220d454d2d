/*
 * Catalog update parameters: the current id and Timestamp, then Show, then the new timestamp and
 * id.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_Catalog_UpdateParameter {
		CatalogId,
		Timestamp,
		Show,
		NewTimestamp,
		NewCatalogId
	}
}
