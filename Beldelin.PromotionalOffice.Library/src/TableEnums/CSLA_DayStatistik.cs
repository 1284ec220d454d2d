namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// Columns of the start screen's tender and indent day counts.
    /// </summary>
    public enum CSLA_DayStatistik
    {
        Date,
        Counter
    }
}
