namespace TELRELOR
{
    /// <summary>
    /// Status of a purchase as the server's purInfo reports it; 0 means the purchase is done.
    /// </summary>
    public enum StoreItemValues
    {
        DONE = 0
    }
}
