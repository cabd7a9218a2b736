namespace MoreLinq
{
    /// <summary>
    /// Specfies whether to evaluate in ascending or descending order.
    /// </summary>
    public enum OrderByDirection
    {
        /// <summary>
        /// Ascending is zero, so an unset direction sorts ascending.
        /// </summary>
        Ascending,
        Descending
    }
}
