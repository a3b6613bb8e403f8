/*
 * Wraps the single K/TF on/off setting and passes the permanent-save, cache-clear and
 * factory-reset calls to it.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// K/TF symbology barcode configuration.
    /// </summary>
    public class KTFSymbology
    {
        public BarcodeConfigurationEnableDisable KTF { get; private set; }

        /// <summary>
        /// Binds the switch to the given commander. No command is sent until IsEnabled, Enable,
        /// Disable or one of the bulk methods is called.
        /// </summary>
        public KTFSymbology(IAsciiCommander commander)
        {
            // Factory value 0, so a factory reset writes 0 permanently and IsEnabled then reports
            // false from its cache.
            KTF = new BarcodeConfigurationEnableDisable(commander, 0x0000F145, 0);
        }

        /// <summary>
        /// This updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        /// <seealso cref="BarcodeConfigurationEnableDisable"/>
        public void MakePermanent()
        {
            KTF.MakePermanent();
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to Is* functions.
        /// </summary>
        public void ClearCache()
        {
            KTF.ClearCache();
        }


        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            KTF.SetFactoryDefault();
        }
    }
}
