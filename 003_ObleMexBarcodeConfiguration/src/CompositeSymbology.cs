/*
 * Groups six composite-barcode settings, four on/off switches and two numeric values, each bound
 * to its own device address through the shared commander. The bulk methods apply one operation to
 * every member in declaration order. Each member keeps its own cache and pending-save flag.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Composite symbology barcode settings.
    /// </summary>
    public class CompositeSymbology
    {
        public BarcodeConfigurationEnableDisable CompositeCCC { get; private set; }
        public BarcodeConfigurationEnableDisable CompositeCCAB { get; private set; }
        public BarcodeConfigurationEnableDisable CompositeTLC39 { get; private set; }
        public BarcodeConfigurationValue UPCCompositeMode { get; private set; }
        public BarcodeConfigurationValue CompositeBeepMode { get; private set; }
        public BarcodeConfigurationEnableDisable GS1128EmulationModeforUCCEANCompositeCodes { get; private set; }

        /// <summary>
        /// Initialises a new instance of the CompositeSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public CompositeSymbology(IAsciiCommander commander)
        {
            // Every on/off member here has factory value 0, so SetFactoryDefault leaves each of
            // them disabled.
            CompositeCCC = new BarcodeConfigurationEnableDisable(commander, 0x0000F055, 0);
            CompositeCCAB = new BarcodeConfigurationEnableDisable(commander, 0x0000F056, 0);
            CompositeTLC39 = new BarcodeConfigurationEnableDisable(commander, 0x0000F073, 0);
            // Takes 0, 1 or 2 with factory value 1, so unlike the switches this member does not
            // reset to 0. SetValue(3, ...) sends nothing.
            UPCCompositeMode = new BarcodeConfigurationValue(commander, 0x0000F058, 0, 0x02, 1);
            // Same range and factory value as UPCCompositeMode, at its own address.
            CompositeBeepMode = new BarcodeConfigurationValue(commander, 0x0000F08E, 0, 0x02, 1);
            GS1128EmulationModeforUCCEANCompositeCodes = new BarcodeConfigurationEnableDisable(commander, 0x0000F0AB, 0);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The IsWritePermanent arguments should
        /// have been set to false for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            // Only members whose last change was not permanent read their value back and rewrite
            // it permanently. The rest send nothing.
            CompositeCCC.MakePermanent();
            CompositeCCAB.MakePermanent();
            CompositeTLC39.MakePermanent();
            UPCCompositeMode.MakePermanent();
            CompositeBeepMode.MakePermanent();
            GS1128EmulationModeforUCCEANCompositeCodes.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            // Cached values are dropped locally only. Each getter reads from the device on its
            // next call.
            CompositeCCC.ClearCache();
            CompositeCCAB.ClearCache();
            CompositeTLC39.ClearCache();
            UPCCompositeMode.ClearCache();
            CompositeBeepMode.ClearCache();
            GS1128EmulationModeforUCCEANCompositeCodes.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            CompositeCCC.SetFactoryDefault();
            CompositeCCAB.SetFactoryDefault();
            CompositeTLC39.SetFactoryDefault();
            UPCCompositeMode.SetFactoryDefault();
            CompositeBeepMode.SetFactoryDefault();
            GS1128EmulationModeforUCCEANCompositeCodes.SetFactoryDefault();
        }
    }
}
