namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Class for control of the symbology settings of a barcode reader.
    /// This class groups together related options, so the settings themselves are found as sub-classes of this one.
    /// </summary>
    public class ITFSymbology
    {    
        /// <summary>
        /// Gets or sets whether ITF decoding is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable ITF
        {
            // Assigned only in the constructor, so callers work through this object and cannot
            // swap it. The same holds for every setting property in this class.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the length(s) of ITF barcode that the reader will decode.
        /// </summary>
        public BarcodeConfigurationLengths ITFLengths
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets or sets the ITF check digit verification.
        /// </summary>
        public BarcodeConfigurationValue ITFCheckDigitVerification
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to transmit the ITF check digit when decodes are transmitted.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitITFCheckDigits
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets or sets whether to convert ITF14 barcodes decoded to EAN13 / JAN13 barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable ConvertITFtoEAN13
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Class constructor taking AsciiCommander instance.
        /// </summary>
        /// <param name="commander">The AsciiCommander instance used to control the device and to configure the decoding options.</param>
        public ITFSymbology(IAsciiCommander commander)
        {
            // All five settings share the one commander, so they act on the same reader. A setting
            // added here must also be added to MakePermanent, ClearCache and SetFactoryDefault, or
            // those calls will skip it.
            this.ITF = new BarcodeConfigurationEnableDisable(commander, 6, 1);
            this.ITFLengths = new BarcodeConfigurationLengths(commander, 22, 23, 2, 0x40, 14, 0x00);
            this.ITFCheckDigitVerification = new BarcodeConfigurationValue(commander, 49, 0x00, 2, 0);
            this.TransmitITFCheckDigits = new BarcodeConfigurationEnableDisable(commander, 44, 0);
            this.ConvertITFtoEAN13 = new BarcodeConfigurationEnableDisable(commander, 82, 0);
        }

        /// <summary>
        /// Permanently stores the ITF symbology values in non-volatile memory of the reader.
        /// They persist across power cycling of the device, but it takes time to write them to memory.
        /// </summary>
        public void MakePermanent()
        {
            // Calls run in constructor order. If one throws, the settings above it have already
            // been asked to store their values and the rest are not reached.
            this.ITF.MakePermanent();
            this.ITFLengths.MakePermanent();
            this.ITFCheckDigitVerification.MakePermanent();
            this.TransmitITFCheckDigits.MakePermanent();
            this.ConvertITFtoEAN13.MakePermanent();
        }

        /// <summary>
        /// Causes the reader to re-read the stored values whenever requested.
        /// This is especially useful if you have used e.g. <see cref="MakePermanent"/>() to store the values into non-volatile memory,
        /// but the AsciiCommander class has cached the previously read/written values while it was running.
        /// </summary>
        public void ClearCache()
        {
            // Only the five ITF settings drop their cached values. Other groups built on the same
            // commander are not affected.
            this.ITF.ClearCache();
            this.ITFLengths.ClearCache();
            this.ITFCheckDigitVerification.ClearCache();
            this.TransmitITFCheckDigits.ClearCache();
            this.ConvertITFtoEAN13.ClearCache();
        }

        /// <summary>
        /// Sets the value back to the factory default value.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Each setting is reset separately. A throw part-way leaves the group with some
            // settings reset and the rest unchanged.
            this.ITF.SetFactoryDefault();
            this.ITFLengths.SetFactoryDefault();
            this.ITFCheckDigitVerification.SetFactoryDefault();
            this.TransmitITFCheckDigits.SetFactoryDefault();
            this.ConvertITFtoEAN13.SetFactoryDefault();
        }
    }
}
