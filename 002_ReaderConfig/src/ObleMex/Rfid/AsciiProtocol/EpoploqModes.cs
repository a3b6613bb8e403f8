namespace ObleMex.Rfid.AsciiProtocol
{
    /// <summary>
    /// The possible epoploq (power save) mode
    /// </summary>
    public enum EpoploqModes
    {
        /// <summary>
        /// Charge only.
        /// </summary>
        [EnumExtension("co", "Charge Only")]
        CHARGEONLY,

        /// <summary>
        /// Charge and data.
        /// </summary>
        [EnumExtension("cd", "Charge and Data")]
        CHARGEDATA
    }

    /// <summary>
    /// The possible connection mode
    /// </summary>
    public enum ConnectionModes
    {
        /// <summary>
        /// No connection mode.
        /// </summary>
        [EnumExtension("off", "OFF (no connection mode)")]
        OFF,

        /// <summary>
        /// RFCOMM (normal connection).
        /// </summary>
        [EnumExtension("rfc", "RFCOMM (normal connection)")]
        RFCOMM,

        /// <summary>
        /// IAP (iOS connection).
        /// </summary>
        [EnumExtension("iap", "IAP (iOS connection)")]
        IAP
    }
}
