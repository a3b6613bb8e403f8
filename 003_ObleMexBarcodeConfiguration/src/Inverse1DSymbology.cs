/*
 * Wraps one bounded numeric reader setting and passes the permanent-save, cache-clear and
 * factory-reset calls to it, giving that setting the same interface as the other symbology
 * classes.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Its single member is a numeric BarcodeConfigurationValue, not an on/off switch. It is read
    /// through GetValue and changed through SetValue.
    /// </summary>
    public class Inverse1DSymbology
    {
        public BarcodeConfigurationValue Inverse1D { get; private set; }

        /// <summary>
        /// Initialises a new instance of the Inverse1DSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public Inverse1DSymbology(IAsciiCommander commander)
        {
            // Accepts 0 through 2, with factory value 0. SetValue(3, ...) returns without sending
            // any command.
            Inverse1D = new BarcodeConfigurationValue(commander, 0x0000F14A, 0, 0x02, 0);
        }

        /// <summary>
        /// This updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        /// <seealso cref="BarcodeConfigurationEnableDisable"/>
        public void MakePermanent()
        {
            Inverse1D.MakePermanent();
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to Is* functions.
        /// </summary>
        public void ClearCache()
        {
            Inverse1D.ClearCache();
        }


        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            Inverse1D.SetFactoryDefault();
        }
    }
}
