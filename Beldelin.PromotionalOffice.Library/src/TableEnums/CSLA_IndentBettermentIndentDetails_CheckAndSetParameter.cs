/*
 * Check-and-set parameters: ids for the target, betterments, positions and details, plus an
 * OnlyCheck flag.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
	public enum CSLA_IndentBettermentIndentDetails_CheckAndSetParameter {
		TargetId,
		PrimeryreferenceId,
		BettermentIds,
		PositionIds,
		DetailsIds,
		IndentBettermentIdArray,
		OnlyCheck,
        NewHandleLacs
	}
}
