namespace ALROREN.Park.Entity
{
    /// <summary>
    /// Source of a payment request; the numeric values may be stored, so keep them stable.
    /// </summary>
    public enum PayRequestSource
    {
        /// <summary>
        /// Request raised by this system.
        /// </summary>
        Self = 0,

        /// <summary>
        /// Request coming from a third party.
        /// </summary>
        Third = 1,

        /// <summary>
        /// Request coming from the client's own pay page (its merchant URL is the CatPayBackUrl setting).
        /// </summary>
        Client = 2,
    }
}
