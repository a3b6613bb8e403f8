/*
 * Holds one numeric reader setting at a short address and passes the permanent-save, cache-clear
 * and factory-reset calls to it.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// The bulk methods reach only TransmitCodeIDCharacter, the one member. A new member takes part
    /// only if it is added to all three methods.
    /// </summary>
    public class MiscellaneousSymbology
    {
        /// <summary>
        /// Configuration value to control transmitting a code in code identifier character message.
        /// </summary>
        public BarcodeConfigurationValue TransmitCodeIDCharacter { get; private set; }

        /// <summary>
        /// Initialises a new instance of the MiscellaneousSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public MiscellaneousSymbology(IAsciiCommander commander)
        {
            // Address 0x2D is below 256, so a read is sent as " -r2D". Allowed values are 0 to 2
            // and the factory value is 0.
            TransmitCodeIDCharacter = new BarcodeConfigurationValue(commander, 0x0000002D, 0, 0x02, 0);
        }

        /// <summary>
        /// This updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        /// <seealso cref="BarcodeConfigurationEnableDisable"/>
        public void MakePermanent()
        {
            TransmitCodeIDCharacter.MakePermanent();
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to Is* functions.
        /// </summary>
        public void ClearCache()
        {
            TransmitCodeIDCharacter.ClearCache();
        }


        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            TransmitCodeIDCharacter.SetFactoryDefault();
        }
    }
}
