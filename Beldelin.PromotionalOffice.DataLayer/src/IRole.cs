/*
 * Contract that exposes a role's name as a read-only string.
 */
namespace Beldelin.PromotionalOffice.DataLayer
{
	public interface IRole
	{
		string RoleName { get; }
	}
}
