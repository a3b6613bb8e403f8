namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Class for control of the symbology settings of a bar code reader.
    /// This class groups together related options, so the settings themselves are found as sub-classes of this one.
    /// </summary>
    public class PostalSymbology
    {
        /// <summary>
        /// Gets or sets whether USPostal with Postnet format should be decoded.
        /// </summary>
        public BarcodeConfigurationEnableDisable USPostnet
        {
            // Assigned only in the constructor, so callers change the setting through this object
            // and cannot replace it. The same holds for every setting property in this class.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether USPostal with Planet format should be decoded.
        /// </summary>
        public BarcodeConfigurationEnableDisable USPlanet
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to transmit the US Postal check digit to the host.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitUSPostalCheckDigit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to decode a UK Postal barcode.
        /// </summary>
        public BarcodeConfigurationEnableDisable UKPostal
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether to transmit the UK Postal check digit to the host.
        /// </summary>
        public BarcodeConfigurationEnableDisable TransmitUKPostalCheckDigit
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of Postal Japan barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable JapanPostal
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of Postal Australian barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable AustralianPostal
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of Netherlands Postal KixCode barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable NetherlandsKIXCode
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of USPS Intelligent Mail (CBOneCode / 4CB) barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable USPS4CBOneCodeIntelligentMail
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether decoding of UPU FICS Postal barcodes is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable UPUFICSPostal
        {
            get;
            private set;
        }

        /// <summary>
        /// Class constructor taking AsciiCommander instance.
        /// </summary>
        /// <param name="commander">The AsciiCommander instance used to control the device and to configure the decoding options.</param>
        public PostalSymbology(IAsciiCommander commander)
        {
            // All ten settings share the one commander, so they act on the same reader. The two
            // check digit settings are separate objects from the US and UK decode settings, and
            // they are stored, cleared and reset on their own. A setting added here must also be
            // added to MakePermanent, ClearCache and SetFactoryDefault, or those calls will skip
            // it.
            this.USPostnet = new BarcodeConfigurationEnableDisable(commander, 89, 1);
            this.USPlanet = new BarcodeConfigurationEnableDisable(commander, 90, 1);
            this.TransmitUSPostalCheckDigit = new BarcodeConfigurationEnableDisable(commander, 95, 1);
            this.UKPostal = new BarcodeConfigurationEnableDisable(commander, 91, 1);
            this.TransmitUKPostalCheckDigit = new BarcodeConfigurationEnableDisable(commander, 96, 1);
            this.JapanPostal = new BarcodeConfigurationEnableDisable(commander, 61474, 1);
            this.AustralianPostal = new BarcodeConfigurationEnableDisable(commander, 61475, 1);
            this.NetherlandsKIXCode = new BarcodeConfigurationEnableDisable(commander, 61510, 1);
            this.USPS4CBOneCodeIntelligentMail = new BarcodeConfigurationEnableDisable(commander, 61776, 0);
            this.UPUFICSPostal = new BarcodeConfigurationEnableDisable(commander, 61795, 0);
        }

        /// <summary>
        /// Permanently stores the postal symbology values in non-volatile memory of the reader.
        /// They persist across power cycling of the device, but it takes time to write them to memory.
        /// </summary>
        public void MakePermanent()
        {          
            // Ten calls run in constructor order. If one throws, the settings above it have
            // already been asked to store their values and the rest are not reached. As a result,
            // a failure can leave the group only partly stored.
            this.USPostnet.MakePermanent();
            this.USPlanet.MakePermanent();
            this.TransmitUSPostalCheckDigit.MakePermanent();
            this.UKPostal.MakePermanent();
            this.TransmitUKPostalCheckDigit.MakePermanent();
            this.JapanPostal.MakePermanent();
            this.AustralianPostal.MakePermanent();
            this.NetherlandsKIXCode.MakePermanent();
            this.USPS4CBOneCodeIntelligentMail.MakePermanent();
            this.UPUFICSPostal.MakePermanent();
        }

        /// <summary>
        /// Causes the reader to re-read the stored values whenever requested.
        /// This is especially useful if you have used e.g. <see cref="MakePermanent"/>() to store the values into non-volatile memory,
        /// but the AsciiCommander class has cached the previously read/written values while it was running.
        /// </summary>
        public void ClearCache()
        {
            // Only the ten postal settings drop their cached values. Other symbology groups on the
            // same commander keep theirs.
            this.USPostnet.ClearCache();
            this.USPlanet.ClearCache();
            this.TransmitUSPostalCheckDigit.ClearCache();
            this.UKPostal.ClearCache();
            this.TransmitUKPostalCheckDigit.ClearCache();
            this.JapanPostal.ClearCache();
            this.AustralianPostal.ClearCache();
            this.NetherlandsKIXCode.ClearCache();
            this.USPS4CBOneCodeIntelligentMail.ClearCache();
            this.UPUFICSPostal.ClearCache();
        }

        /// <summary>
        /// Sets the value back to the factory default value.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Every postal setting is reset, each with its own call in constructor order. A throw
            // part-way leaves the earlier settings reset and the later ones unchanged.
            this.USPostnet.SetFactoryDefault();
            this.USPlanet.SetFactoryDefault();
            this.TransmitUSPostalCheckDigit.SetFactoryDefault();
            this.UKPostal.SetFactoryDefault();
            this.TransmitUKPostalCheckDigit.SetFactoryDefault();
            this.JapanPostal.SetFactoryDefault();
            this.AustralianPostal.SetFactoryDefault();
            this.NetherlandsKIXCode.SetFactoryDefault();
            this.USPS4CBOneCodeIntelligentMail.SetFactoryDefault();
            this.UPUFICSPostal.SetFactoryDefault();
        }
    }
}
