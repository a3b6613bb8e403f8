namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Class for control of the symbology settings of a bar code reader.
    /// This class groups together related options, so the settings themselves are found as sub-classes of this one.
    /// </summary>
    public class UpcEanSymbology
    {
        /// <summary>
        /// Gets or sets whether decoding of UPCA barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable UPCA
        {
            // Assigned only in the constructor, so callers change the setting through this object
            // and never replace it. The same holds for all twenty setting properties in this
            // class.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of UPCE barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable UPCE
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of UPCE1 barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable UPCE1
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of EAN8/JAN8 barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable EAN8JAN8
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of EAN13/JAN13 barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable EAN13JAN13
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of Bookland EAN barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable BooklandEAN
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets which UPC and EAN/JAN2/EAN5 barcode types will be transmitted.
        /// </summary>
        public BarcodeConfigurationValue DecodeUPCEANJANSupplementals
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets how many times the reader must read a UPC/EAN/JAN2/EAN5 barcode before it is accepted as such.
        /// </summary>
        public BarcodeConfigurationValue UPCEANJANSupplementalRedundancy
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether the UPCA check digit should be transmitted with UPCA barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitUPCACheckDigit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether the UPCE check digit should be transmitted with UPCE barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitUPCECheckDigit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether the UPCE1 check digit should be transmitted with UPCE1 barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitUPCE1CheckDigit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the UPCA preamble value.
        /// </summary>
        public BarcodeConfigurationValue UPCAPreamble
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the UPCE preamble value.
        /// </summary>
        public BarcodeConfigurationValue UPCEPreamble
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets the UPCE1 preamble value.
        /// </summary>
        public BarcodeConfigurationValue UPCE1Preamble
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to convert the UPCE barcodes into UPCA barcodes when they are received.
        /// </summary>
        public BarcodeConfigurationEnableDisable ConvertUPCEtoUPCA
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to convert UPCE1 barcodes to UPCA barcodes when they are received.
        /// </summary>
        public BarcodeConfigurationEnableDisable ConvertUPCE1toUPCA
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to convert an EAN8/JAN8 barcode to EAN13/EAN13 equivalent when they are received.
        /// </summary>
        public BarcodeConfigurationEnableDisable EAN8JAN8Extend
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets which Bookland EAN / ISBN format to use.
        /// </summary>
        public BarcodeConfigurationValue BooklandISBNFormat
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to enable decoding of UCC Coupon Extended barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable UCCCouponExtendedCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to enable decoding of ISSN EAN barcodes.
        /// </summary>
        public BarcodeConfigurationEnableDisable ISSNEAN
        {
            get;
            private set;
        }

        /// <summary>
        /// Class constructor taking AsciiCommander instance.
        /// </summary>
        /// <param name="commander">The AsciiCommander instance used to control the device and to configure the decoding options.</param>
        public UpcEanSymbology(IAsciiCommander commander)
        {
            // All twenty settings share the one commander, so they act on the same reader. UPCA,
            // UPCE and UPCE1 each have their own decode, check digit, preamble and conversion
            // settings. Changing one of a trio leaves the other two untouched. A setting added
            // here must also be added to MakePermanent, ClearCache and SetFactoryDefault, or those
            // calls will pass it over.
            this.UPCA = new BarcodeConfigurationEnableDisable(commander, 1, 1);
            this.UPCE = new BarcodeConfigurationEnableDisable(commander, 2, 1);
            this.UPCE1 = new BarcodeConfigurationEnableDisable(commander, 12, 0);
            this.EAN8JAN8 = new BarcodeConfigurationEnableDisable(commander, 4, 1);
            this.EAN13JAN13 = new BarcodeConfigurationEnableDisable(commander, 3, 1);
            this.BooklandEAN = new BarcodeConfigurationEnableDisable(commander, 83, 0);
            // Supplemental decoding and supplemental redundancy are two separate settings. Each
            // one is stored, cleared and reset independently of the other.
            this.DecodeUPCEANJANSupplementals = new BarcodeConfigurationValue(commander, 16, 0, 5, 0);
            this.UPCEANJANSupplementalRedundancy = new BarcodeConfigurationValue(commander, 80, 0x02, 0x1E, 0x0A);
            this.TransmitUPCACheckDigit = new BarcodeConfigurationEnableDisable(commander, 40, 1);
            this.TransmitUPCECheckDigit = new BarcodeConfigurationEnableDisable(commander, 41, 1);
            this.TransmitUPCE1CheckDigit = new BarcodeConfigurationEnableDisable(commander, 42, 1);
            this.UPCAPreamble = new BarcodeConfigurationValue(commander, 34, 0x00, 2, 1);
            this.UPCEPreamble = new BarcodeConfigurationValue(commander, 35, 0x00, 2, 1);
            this.UPCE1Preamble = new BarcodeConfigurationValue(commander, 36, 0x00, 2, 1);
            // The conversion settings are separate objects from the UPCE and UPCE1 decode settings
            // above. Resetting or storing one does not touch the other.
            this.ConvertUPCEtoUPCA = new BarcodeConfigurationEnableDisable(commander, 37, 0);
            this.ConvertUPCE1toUPCA = new BarcodeConfigurationEnableDisable(commander, 38, 0);
            this.EAN8JAN8Extend = new BarcodeConfigurationEnableDisable(commander, 39, 0);
            this.BooklandISBNFormat = new BarcodeConfigurationValue(commander, 61760, 0, 1, 0);
            this.UCCCouponExtendedCode = new BarcodeConfigurationEnableDisable(commander, 85, 0);
            this.ISSNEAN = new BarcodeConfigurationEnableDisable(commander, 61801, 0);
        }

        /// <summary>
        /// Permanently stores the UPC-EAN-JAN symbology values in non-volatile memory of the reader.
        /// They persist across power cycling of the device, but it takes time to write them to memory.
        /// </summary>
        public void MakePermanent()
        {
            // Twenty calls run in constructor order. If one throws, the settings above it have
            // already been asked to store their values and the ones below are never reached. As a
            // result, the reader can be left with only part of the group stored.
            this.UPCA.MakePermanent();
            this.UPCE.MakePermanent();
            this.UPCE1.MakePermanent();
            this.EAN8JAN8.MakePermanent();
            this.EAN13JAN13.MakePermanent();
            this.BooklandEAN.MakePermanent();
            this.DecodeUPCEANJANSupplementals.MakePermanent();
            this.UPCEANJANSupplementalRedundancy.MakePermanent();
            this.TransmitUPCACheckDigit.MakePermanent();
            this.TransmitUPCECheckDigit.MakePermanent();
            this.TransmitUPCE1CheckDigit.MakePermanent();
            this.UPCAPreamble.MakePermanent();
            this.UPCEPreamble.MakePermanent();
            this.UPCE1Preamble.MakePermanent();
            this.ConvertUPCEtoUPCA.MakePermanent();
            this.ConvertUPCE1toUPCA.MakePermanent();
            this.EAN8JAN8Extend.MakePermanent();
            this.BooklandISBNFormat.MakePermanent();
            this.UCCCouponExtendedCode.MakePermanent();
            this.ISSNEAN.MakePermanent();
        }

        /// <summary>
        /// Causes the reader to re-read the stored values whenever requested.
        /// This is especially useful if you have used e.g. <see cref="MakePermanent"/>() to store the values into non-volatile memory,
        /// but the AsciiCommander class has cached the previously read/written values while it was running.
        /// </summary>
        public void ClearCache()
        {
            // Only these twenty settings drop their cached values. Other symbology groups on the
            // same commander keep theirs until their own ClearCache is called.
            this.UPCA.ClearCache();
            this.UPCE.ClearCache();
            this.UPCE1.ClearCache();
            this.EAN8JAN8.ClearCache();
            this.EAN13JAN13.ClearCache();
            this.BooklandEAN.ClearCache();
            this.DecodeUPCEANJANSupplementals.ClearCache();
            this.UPCEANJANSupplementalRedundancy.ClearCache();
            this.TransmitUPCACheckDigit.ClearCache();
            this.TransmitUPCECheckDigit.ClearCache();
            this.TransmitUPCE1CheckDigit.ClearCache();
            this.UPCAPreamble.ClearCache();
            this.UPCEPreamble.ClearCache();
            this.UPCE1Preamble.ClearCache();
            this.ConvertUPCEtoUPCA.ClearCache();
            this.ConvertUPCE1toUPCA.ClearCache();
            this.EAN8JAN8Extend.ClearCache();
            this.BooklandISBNFormat.ClearCache();
            this.UCCCouponExtendedCode.ClearCache();
            this.ISSNEAN.ClearCache();
        }

        /// <summary>
        /// Sets the value back to the factory default value.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Every setting in the group is reset, each with its own call, not only one value. A
            // throw part-way leaves the earlier settings reset and the later ones unchanged.
            this.UPCA.SetFactoryDefault();
            this.UPCE.SetFactoryDefault();
            this.UPCE1.SetFactoryDefault();
            this.EAN8JAN8.SetFactoryDefault();
            this.EAN13JAN13.SetFactoryDefault();
            this.BooklandEAN.SetFactoryDefault();
            this.DecodeUPCEANJANSupplementals.SetFactoryDefault();
            this.UPCEANJANSupplementalRedundancy.SetFactoryDefault();
            this.TransmitUPCACheckDigit.SetFactoryDefault();
            this.TransmitUPCECheckDigit.SetFactoryDefault();
            this.TransmitUPCE1CheckDigit.SetFactoryDefault();
            this.UPCAPreamble.SetFactoryDefault();
            this.UPCEPreamble.SetFactoryDefault();
            this.UPCE1Preamble.SetFactoryDefault();
            this.ConvertUPCEtoUPCA.SetFactoryDefault();
            this.ConvertUPCE1toUPCA.SetFactoryDefault();
            this.EAN8JAN8Extend.SetFactoryDefault();
            this.BooklandISBNFormat.SetFactoryDefault();
            this.UCCCouponExtendedCode.SetFactoryDefault();
            this.ISSNEAN.SetFactoryDefault();
        }
    }
}
