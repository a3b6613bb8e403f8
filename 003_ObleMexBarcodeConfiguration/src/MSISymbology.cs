namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Class for control of the symbology settings of a barcode reader.
    /// This class groups together related options, so the settings themselves are found as sub-classes of this one.
    /// </summary>
    public class MSISymbology
    {              
        /// <summary>
        /// Gets or sets whether MSI barcodes should be decoded.
        /// </summary>
        public BarcodeConfigurationEnableDisable MSI
        {
            // Assigned only in the constructor, so callers change the setting through this object
            // and never replace it. The same holds for every setting property in this class.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the length(s) of MSI barcode that the reader will decode.
        /// </summary>
        public BarcodeConfigurationLengths MSILengths
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets or sets how many MSI check digits should be encoded.
        /// </summary>
        public BarcodeConfigurationValue MSICheckDigits
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to transmit MSI check digits when MSI barcodes are decoded.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitMSICheckDigits
        {
            get;
            private set;
        }        

        /// <summary>
        /// Gets or sets the algorithm used to generate the MSI check digit.
        /// </summary>
        public BarcodeConfigurationValue MSICheckDigitAlgorithm
        {
            get;
            private set;
        }

        /// <summary>
        /// Class constructor taking AsciiCommander instance.
        /// </summary>
        /// <param name="commander">The AsciiCommander instance used to control the device and to configure the decoding options.</param>
        public MSISymbology(IAsciiCommander commander)
        {
            // All five settings share the one commander, so they act on the same reader. A setting
            // added here must also be added to MakePermanent, ClearCache and SetFactoryDefault, or
            // those calls will skip it.
            this.MSI = new BarcodeConfigurationEnableDisable(commander, 11, 0);
            this.MSILengths = new BarcodeConfigurationLengths(commander, 30, 31, 4, 0x37, 4, 0x37);
            this.MSICheckDigits = new BarcodeConfigurationValue(commander, 50, 0x00, 1, 0);
            this.TransmitMSICheckDigits = new BarcodeConfigurationEnableDisable(commander, 46, 0);
            this.MSICheckDigitAlgorithm = new BarcodeConfigurationValue(commander, 51, 0x00, 1, 1);
        }

        /// <summary>
        /// Permanently stores the MSI symbology values in non-volatile memory of the reader.
        /// They persist across power cycling of the device, but it takes time to write them to memory.
        /// </summary>
        public void MakePermanent()
        {
            // Settings are stored one by one in constructor order. If one call throws, the ones
            // above have already been asked to store their values and the ones below are never
            // reached.
            this.MSI.MakePermanent();
            this.MSILengths.MakePermanent();
            this.MSICheckDigits.MakePermanent();
            this.TransmitMSICheckDigits.MakePermanent();
            this.MSICheckDigitAlgorithm.MakePermanent();
        }

        /// <summary>
        /// Causes the reader to re-read the stored values whenever requested.
        /// This is especially useful if you have used e.g. <see cref="MakePermanent"/>() to store the values into non-volatile memory,
        /// but the AsciiCommander class has cached the previously read/written values while it was running.
        /// </summary>
        public void ClearCache()
        {
            // Only the five MSI settings drop their cached values. Groups for other symbologies
            // keep theirs.
            this.MSI.ClearCache();
            this.MSILengths.ClearCache();
            this.MSICheckDigits.ClearCache();
            this.TransmitMSICheckDigits.ClearCache();
            this.MSICheckDigitAlgorithm.ClearCache();
        }

        /// <summary>
        /// Sets the value back to the factory default value.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Each setting is reset with its own call. A throw part-way leaves the group partly
            // reset.
            this.MSI.SetFactoryDefault();
            this.MSILengths.SetFactoryDefault();
            this.MSICheckDigits.SetFactoryDefault();
            this.TransmitMSICheckDigits.SetFactoryDefault();
            this.MSICheckDigitAlgorithm.SetFactoryDefault();
        }
    }
}
