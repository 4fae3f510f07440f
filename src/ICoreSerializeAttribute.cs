namespace torneTec.HostCoreServer
{
    /// <summary>
    /// Defines information for a single serialize attribute
    /// </summary>
    public interface ICoreSerializeAttribute
    {
        /// <summary>
        /// Name has no setter; only Value can change after the attribute is created.
        /// </summary>
        string Name
        { get; }

        string Value
        { get; set; }
    }
}
