/*
 * Groups the DTF on/off switch and its length pair and passes the permanent-save, cache-clear and
 * factory-reset calls to both. The members share the commander but each keeps its own cache and
 * pending-save flag.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// DTF symbology barcode configuration
    /// </summary>
    public class DTFSymbology
    {
        /// <summary>
        /// Gets the DTF enable/disable configuration
        /// </summary>
        /// <value>The DTF configuration.</value>
        public BarcodeConfigurationEnableDisable DTF { get; private set; }

        /// <summary>
        /// Gets the DTF length configuration
        /// </summary>
        /// <value>The length of the DTF.</value>
        public BarcodeConfigurationLengths DTFLengths { get; private set; }

        /// <summary>
        /// Initialises a new instance of the DTFSymbology class.
        /// </summary>
        /// <param name="commander">The command processor instance</param>
        public
            DTFSymbology(IAsciiCommander commander)
        {
            DTF = new BarcodeConfigurationEnableDisable(commander, 0x05, 0);
            // Written in hex: nonzero lengths must be 2 to 64 (0x40), and the factory values are
            // 12 (0x0C) and 0. SetLengths(1, 0, ...) sends nothing.
            DTFLengths = new BarcodeConfigurationLengths(commander, 0x14, 0x15, 2, 0x40, 0x0C, 0);
        }

        /// <summary>
        /// Make the configuration permanent.
        /// </summary>
        public void MakePermanent()
        {
            DTF.MakePermanent();
            DTFLengths.MakePermanent();
        }

        /// <summary>
        /// Clear the internally cached configuration values, forcing a re-read next time.
        /// </summary>
        public void ClearCache()
        {
            DTF.ClearCache();
            DTFLengths.ClearCache();
        }

        /// <summary>
        /// Sets the factory default.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Three permanent writes in all, leaving the switch disabled and the lengths at 12 and
            // 0.
            DTF.SetFactoryDefault();
            DTFLengths.SetFactoryDefault();
        }
    }
}
