/*
 * Groups five M/TF settings: an on/off switch, a pair of length limits and three more switches,
 * each bound to its own device address through the shared commander. The bulk methods call the
 * same operation on every member in declaration order. Each member keeps its own cache and save
 * flag, so MakePermanent sends commands only for members whose last change was temporary.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// M/TF symbology barcode configuration.
    /// </summary>
    public class MTFSymbology
    {
        public BarcodeConfigurationEnableDisable MTF { get; private set; }
        public BarcodeConfigurationLengths MTFLengths { get; private set; }
        public BarcodeConfigurationEnableDisable MTFRedundancy { get; private set; }
        public BarcodeConfigurationEnableDisable MTFCheckDigit { get; private set; }
        public BarcodeConfigurationEnableDisable TransmitMTFCheckDigit { get; private set; }
      /// <summary>
        /// Initialises a new instance of the MTFSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public MTFSymbology(IAsciiCommander commander)
        {
            MTF = new BarcodeConfigurationEnableDisable(commander, 0x0000F16A, 0);
            // Min 2 and max 64 bound any nonzero length, and the factory values are 14 and 0. For
            // example, SetLengths(10, 0, ...) is sent, while SetLengths(10, 70, ...) sends nothing
            // because 70 exceeds 64.
            MTFLengths = new BarcodeConfigurationLengths(commander, 0x0000F16B, 0x0000F16C, 2, 64, 14, 0);
            MTFRedundancy = new BarcodeConfigurationEnableDisable(commander, 0x0000F16D, 0);
            MTFCheckDigit = new BarcodeConfigurationEnableDisable(commander, 0x0000F16E, 0);
            TransmitMTFCheckDigit = new BarcodeConfigurationEnableDisable(commander, 0x0000F16F, 0);
        }

        /// <summary>
        /// This updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        public void MakePermanent()
        {
            // Members with no pending temporary change return without sending anything, so calling
            // this when nothing changed causes no device traffic.
            MTF.MakePermanent();
            MTFLengths.MakePermanent();
            MTFRedundancy.MakePermanent();
            MTFCheckDigit.MakePermanent();
            TransmitMTFCheckDigit.MakePermanent();
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to Is* functions.
        /// </summary>
        public void ClearCache()
        {
            MTF.ClearCache();
            MTFLengths.ClearCache();
            MTFRedundancy.ClearCache();
            MTFCheckDigit.ClearCache();
            TransmitMTFCheckDigit.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable and lengths properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            MTF.SetFactoryDefault();
            MTFLengths.SetFactoryDefault();
            MTFRedundancy.SetFactoryDefault();
            MTFCheckDigit.SetFactoryDefault();
            TransmitMTFCheckDigit.SetFactoryDefault();
        }
    }
}
