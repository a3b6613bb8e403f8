/*
 * Holds one on/off reader setting for the C/TF family and passes the permanent-save, cache-clear
 * and factory-reset calls to it. The setting sends its commands through the commander given to the
 * constructor.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// C/TF symbology barcode configuration.
    /// </summary>
    public class CTFSymbology
    {
        public BarcodeConfigurationEnableDisable CTF { get; private set; }


        /// <summary>
        /// Initialises a new instance of the CTFSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public CTFSymbology(IAsciiCommander commander)
        {
            // Factory value 0 means SetFactoryDefault writes 0 and leaves the family disabled. The
            // address is above 255, so commands carry it as four hex digits.
            CTF = new BarcodeConfigurationEnableDisable(commander, 0x0000F098, 0);
        }

        /// <summary>
        /// Makes the configuration changes permanent.
        /// </summary>
        public void MakePermanent()
        {
            // Sends nothing unless the last Enable or Disable was not permanent.
            CTF.MakePermanent();
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to Is* functions.
        /// </summary>
        public void ClearCache()
        {
            CTF.ClearCache();
        }

        /// <summary>
        /// Sets the configuration to factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            CTF.SetFactoryDefault();
        }
    }
}
