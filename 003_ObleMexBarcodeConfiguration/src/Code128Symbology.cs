/*
 * Groups seven Code 128 settings: four on/off switches, a length pair and two numeric values,
 * including those used for ISBT concatenation. Each bulk method calls the same operation on every
 * member in declaration order. The members share the commander but keep separate caches and
 * pending-save flags, so a temporary change to one does not make the others save.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Code 128 symbology barcode configuration.
    /// </summary>
    public class Code128Symbology
    {
        /// <summary>
        /// Configuration of Code 128 reading.
        /// </summary>
        public BarcodeConfigurationEnableDisable Code128 { get; private set; }

        /// <summary>
        /// Configuration of Code128 lengths.
        /// </summary>
        public BarcodeConfigurationLengths Code128Lengths { get; private set; }
        public BarcodeConfigurationEnableDisable GS1 { get; private set; }
        public BarcodeConfigurationEnableDisable ISBT { get; private set; }
        public BarcodeConfigurationValue ISBTConcatenation { get; private set; }
        public BarcodeConfigurationEnableDisable CheckISBTTable { get; private set; }
        public BarcodeConfigurationValue ISBTConcatenationRedundancy { get; private set; }

        /// <summary>
        /// Initialises a new instance of the Code128Symbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public Code128Symbology(IAsciiCommander commander)
        {
            Code128 = new BarcodeConfigurationEnableDisable(commander, 0x08, 1);
            // Nonzero lengths must be 1 to 255, while both factory values are 0. A factory reset
            // still writes 0 to both addresses, and SetLengths also accepts 0 because zero skips
            // the range check.
            Code128Lengths = new BarcodeConfigurationLengths(commander, 0xD1, 0xD2, 1, 255, 0, 0);
            GS1 = new BarcodeConfigurationEnableDisable(commander, 0x0E, 1);
            ISBT = new BarcodeConfigurationEnableDisable(commander, 0x54, 1);
            // Takes 0 to 2 and resets to 0.
            ISBTConcatenation = new BarcodeConfigurationValue(commander, 0x0000F141, 0, 0x02, 0);
            CheckISBTTable = new BarcodeConfigurationEnableDisable(commander, 0x0000F142, 1);
            // Range 2 to 20 with factory value 10. SetValue(1, ...) and SetValue(21, ...) send
            // nothing, but SetValue(0, ...) is written because zero is exempt from the range
            // check.
            ISBTConcatenationRedundancy = new BarcodeConfigurationValue(commander, 0xDF, 2, 20, 10);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The readerMemory arguments should
        /// have been set to Temporary for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            Code128.MakePermanent();
            Code128Lengths.MakePermanent();
            GS1.MakePermanent();
            ISBT.MakePermanent();
            ISBTConcatenation.MakePermanent();
            CheckISBTTable.MakePermanent();
            ISBTConcatenationRedundancy.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            Code128.ClearCache();
            Code128Lengths.ClearCache();
            GS1.ClearCache();
            ISBT.ClearCache();
            ISBTConcatenation.ClearCache();
            CheckISBTTable.ClearCache();
            ISBTConcatenationRedundancy.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Resets all seven members with permanent writes. Code128, GS1, ISBT and
            // CheckISBTTable end enabled, and ISBTConcatenationRedundancy ends at 10.
            Code128.SetFactoryDefault();
            Code128Lengths.SetFactoryDefault();
            GS1.SetFactoryDefault();
            ISBT.SetFactoryDefault();
            ISBTConcatenation.SetFactoryDefault();
            CheckISBTTable.SetFactoryDefault();
            ISBTConcatenationRedundancy.SetFactoryDefault();
        }
    }
}
