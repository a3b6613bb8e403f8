namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// An enumeration containing the memories in the reader that config settings are can be saved.
    /// </summary>
    public enum ReaderMemory
    {
        /// <summary>
        /// Temporary memory. This requires a reset to reload config.
        /// </summary>
        Temporary = 0,

        /// <summary>
        /// Permanent memory.
        /// </summary>
        Permanent = 1,
    }
}
