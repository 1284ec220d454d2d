/*
 * Three export states; with no explicit values, Queued is zero and is the default.
 */
namespace Beldelin.PromotionalOffice.Common
{
  public enum ExportStateEnum
  {
    Queued,
    Completed,
    Error
  }
}
