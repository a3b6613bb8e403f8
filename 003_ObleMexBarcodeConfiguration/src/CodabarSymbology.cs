/*
 * Groups the Codabar settings: an on/off switch, a pair of length limits and two editing switches,
 * each bound to its own device address through the shared commander. The bulk methods run the same
 * operation on all four members in order. Each member tracks its own cache and pending-save state.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Codabar symbology barcode configuration.
    /// </summary>
    public class CodabarSymbology
    {
        public BarcodeConfigurationEnableDisable Codabar { get; private set; }
        public BarcodeConfigurationLengths CodabarLengths { get; private set; }
        public BarcodeConfigurationEnableDisable CLSIEditing { get; private set; }
        public BarcodeConfigurationEnableDisable NOTISEditing { get; private set; }
        
        /// <summary>
        /// Initialises a new instance of the CodabarSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public CodabarSymbology(IAsciiCommander commander)
        {
            Codabar = new BarcodeConfigurationEnableDisable(commander, 0x07, 0);
            // Nonzero lengths must lie in 5 to 55, and the factory values are 5 and 55.
            // SetLengths(4, 20, ...) sends nothing, while SetLengths(0, 20, ...) writes both
            // values because zero skips the range check.
            CodabarLengths = new BarcodeConfigurationLengths(commander, 0x18, 0x19, 5, 55, 5, 55);
            CLSIEditing = new BarcodeConfigurationEnableDisable(commander, 0x36, 0);
            NOTISEditing = new BarcodeConfigurationEnableDisable(commander, 0x37, 0);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The readerMemory arguments should
        /// have been set to Temporary for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            // Each member returns at once unless its last change was not permanent, so untouched
            // members send nothing.
            Codabar.MakePermanent();
            CodabarLengths.MakePermanent();
            CLSIEditing.MakePermanent();
            NOTISEditing.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            Codabar.ClearCache();
            CodabarLengths.ClearCache();
            CLSIEditing.ClearCache();
            NOTISEditing.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            Codabar.SetFactoryDefault();
            CodabarLengths.SetFactoryDefault();
            CLSIEditing.SetFactoryDefault();
            NOTISEditing.SetFactoryDefault();
        }
    }
}
