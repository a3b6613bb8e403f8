/*
 * Groups the Code 11 settings (an on/off switch, a length pair, a numeric check-digit setting and
 * a transmit switch) and passes each bulk operation to all four in declaration order. The members
 * share the commander but each keeps its own cache and pending-save flag.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Code 11 symbology barcode configuration.
    /// </summary>
    public class Code11Symbology
    {
        public BarcodeConfigurationEnableDisable Code11 { get; private set; }
        public BarcodeConfigurationLengths Code11Lengths { get; private set; }
        public BarcodeConfigurationValue Code11CheckDigitVerification { get; private set; }
        public BarcodeConfigurationEnableDisable TransmitCode11CheckDigits { get; private set; }

        /// <summary>
        /// Initialises a new instance of the Code11Symbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public Code11Symbology(IAsciiCommander commander)
        {
            Code11 = new BarcodeConfigurationEnableDisable(commander, 0x0A, 0);
            // Nonzero lengths must be 4 to 55, with factory values 4 and 55. A rejected pair
            // leaves both device values and both caches unchanged.
            Code11Lengths = new BarcodeConfigurationLengths(commander, 0x1C, 0x1D, 4, 55, 4, 55);
            // Takes 0, 1 or 2, with factory value 0. Values outside that range are ignored without
            // any command being sent.
            Code11CheckDigitVerification = new BarcodeConfigurationValue(commander, 0x34, 0, 0x02, 0);
            TransmitCode11CheckDigits = new BarcodeConfigurationEnableDisable(commander, 0x2F, 0);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The readerMemory arguments should
        /// have been set to Temporary for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            Code11.MakePermanent();
            Code11Lengths.MakePermanent();
            Code11CheckDigitVerification.MakePermanent();
            TransmitCode11CheckDigits.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            Code11.ClearCache();
            Code11Lengths.ClearCache();
            Code11CheckDigitVerification.ClearCache();
            TransmitCode11CheckDigits.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Every member writes its factory value permanently, so no MakePermanent call is
            // needed afterwards.
            Code11.SetFactoryDefault();
            Code11Lengths.SetFactoryDefault();
            Code11CheckDigitVerification.SetFactoryDefault();
            TransmitCode11CheckDigits.SetFactoryDefault();
        }
    }
}
