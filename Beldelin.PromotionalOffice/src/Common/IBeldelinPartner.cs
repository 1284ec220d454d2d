/*
 * Contract that exposes a read-only long partner identifier on implementing types.
 */
namespace Beldelin.PromotionalOffice.Common
{
  public interface IBeldelinPartner
  {
    long PartnerId { get; }
  }
}
