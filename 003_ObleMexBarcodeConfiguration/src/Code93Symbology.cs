/*
 * Groups the two Code 93 settings, an on/off switch and a length pair, and passes each bulk
 * operation to both.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Code 93 symbology barcode configuration.
    /// </summary>
    public class Code93Symbology
    {
        public BarcodeConfigurationEnableDisable Code93 { get; private set; }
        public BarcodeConfigurationLengths Code93Lengths { get; private set; }

        /// <summary>
        /// Initialises a new instance of the Code93Symbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public Code93Symbology(IAsciiCommander commander)
        {
            Code93 = new BarcodeConfigurationEnableDisable(commander, 0x09, 0);
            // Nonzero lengths must be 4 to 55, with factory values 4 and 55. SetLengths(0, 0, ...)
            // passes both checks and writes zeros.
            Code93Lengths = new BarcodeConfigurationLengths(commander, 0x1A, 0x1B, 4, 55, 4, 55);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The readerMemory arguments should
        /// have been set to Temporary for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            Code93.MakePermanent();
            Code93Lengths.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            Code93.ClearCache();
            Code93Lengths.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Writes the switch's factory value 0 and both factory lengths permanently, three
            // commands in all.
            Code93.SetFactoryDefault();
            Code93Lengths.SetFactoryDefault();
        }
    }
}
