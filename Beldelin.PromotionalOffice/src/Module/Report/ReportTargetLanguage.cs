namespace Beldelin.PromotionalOffice.Module.Report
{
    /// <summary>
    /// Automatic is the zero value, so it is the default of an unset option.
    /// </summary>
    public enum ReportTargetLanguage
    {
        /// <summary>
        /// language is based on a value from the translator service (e.g. Customer.Language)
        /// </summary>
        Automatic,
        /// <summary>
        /// language is set to current language of the user
        /// </summary>
        AgentLanguage,
        /// <summary>
        /// language is selectable by the operator
        /// </summary>
        Selectable
    }
}
