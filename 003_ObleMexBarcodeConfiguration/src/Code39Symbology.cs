/*
 * Groups nine Code 39 settings, eight on/off switches and one length pair, each bound to its own
 * device address through the shared commander. The three bulk methods pass the same call to every
 * member in declaration order. Each member keeps its own cache and pending-save flag, so
 * MakePermanent rewrites only members changed without ReaderMemory.Permanent, and ClearCache makes
 * each getter read from the device again.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Code 39 symbology barcode configuration.
    /// </summary>
    public class Code39Symbology
    {
        public BarcodeConfigurationEnableDisable Code39 { get; private set; }
        public BarcodeConfigurationEnableDisable TriopticCode39 { get; private set; }
        public BarcodeConfigurationEnableDisable ConvertCode39toCode32 { get; private set; }
        public BarcodeConfigurationEnableDisable Code32Prefix { get; private set; }
        public BarcodeConfigurationLengths Code39Lengths { get; private set; }
        public BarcodeConfigurationEnableDisable Code39CheckDigitVerification { get; private set; }
        public BarcodeConfigurationEnableDisable TransmitCode39CheckDigit { get; private set; }
        public BarcodeConfigurationEnableDisable Code39FullASCIIConversion { get; private set; }
        public BarcodeConfigurationEnableDisable Code39Buffering { get; private set; }

        /// <summary>
        /// Initialises a new instance of the Code39Symbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public Code39Symbology(IAsciiCommander commander)
        {
            // Factory value 1 makes Code39 the only member here that a factory reset leaves
            // enabled. Every other switch resets to 0.
            Code39 = new BarcodeConfigurationEnableDisable(commander, 0x00, 1);
            TriopticCode39 = new BarcodeConfigurationEnableDisable(commander, 0x0D, 0);
            ConvertCode39toCode32 = new BarcodeConfigurationEnableDisable(commander, 0x56, 0);
            Code32Prefix = new BarcodeConfigurationEnableDisable(commander, 0xE7, 0);
            // Nonzero lengths must be 2 to 55, with factory values 2 and 55. For example,
            // SetLengths(1, 10, ...) returns before any write.
            Code39Lengths = new BarcodeConfigurationLengths(commander, 0x12, 0x13, 2, 55, 2, 55);
            Code39CheckDigitVerification = new BarcodeConfigurationEnableDisable(commander, 0x30, 0);
            TransmitCode39CheckDigit = new BarcodeConfigurationEnableDisable(commander, 0x2B, 0);
            Code39FullASCIIConversion = new BarcodeConfigurationEnableDisable(commander, 0x11, 0);
            Code39Buffering = new BarcodeConfigurationEnableDisable(commander, 0x71, 0);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The readerMemory arguments should
        /// have been set to Temporary for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            Code39.MakePermanent();
            TriopticCode39.MakePermanent();
            ConvertCode39toCode32.MakePermanent();
            Code32Prefix.MakePermanent();
            Code39Lengths.MakePermanent();
            Code39CheckDigitVerification.MakePermanent();
            TransmitCode39CheckDigit.MakePermanent();
            Code39FullASCIIConversion.MakePermanent();
            Code39Buffering.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            // Clearing is local only. The next IsEnabled or GetLength call on each member issues
            // one read, and a failed read then caches disabled or the minimum length.
            Code39.ClearCache();
            TriopticCode39.ClearCache();
            ConvertCode39toCode32.ClearCache();
            Code32Prefix.ClearCache();
            Code39Lengths.ClearCache();
            Code39CheckDigitVerification.ClearCache();
            TransmitCode39CheckDigit.ClearCache();
            Code39FullASCIIConversion.ClearCache();
            Code39Buffering.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Sends permanent writes for all nine members, two of them for the length pair, so ten
            // commands in all, and clears every pending-save flag.
            Code39.SetFactoryDefault();
            TriopticCode39.SetFactoryDefault();
            ConvertCode39toCode32.SetFactoryDefault();
            Code32Prefix.SetFactoryDefault();
            Code39Lengths.SetFactoryDefault();
            Code39CheckDigitVerification.SetFactoryDefault();
            TransmitCode39CheckDigit.SetFactoryDefault();
            Code39FullASCIIConversion.SetFactoryDefault();
            Code39Buffering.SetFactoryDefault();
        }
    }
}
