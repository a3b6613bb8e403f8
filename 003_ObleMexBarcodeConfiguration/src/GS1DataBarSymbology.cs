namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Class for control of the symbology settings of a bar code reader.
    /// This class groups together related options, so the settings themselves are found as sub-classes of this one.
    /// </summary>
    public class GS1DataBarSymbology
    {
        /// <summary>
        /// Gets or sets whether GS1 DataBar 14 decode is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable GS1DataBar14
        {
            // Assigned only in the constructor, so callers change the setting through this object
            // and never replace it. The same holds for every setting property in this class.
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether GS1 DataBar Limited decode is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable GS1DataBarLimited
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether GS1 DataBar Expanded decode is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable GS1DataBarExpanded
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets or sets whether GS1 DataBar to UPC-EAN conversion is enabled.
        /// </summary>
        public BarcodeConfigurationEnableDisable ConvertGS1DataBartoUPCEAN
        {
            get;
            private set;
        }

        /// <summary>
        /// Class constructor taking AsciiCommander instance.
        /// </summary>
        /// <param name="commander">The AsciiCommander instance used to control the device and to configure the decoding options.</param>
        public GS1DataBarSymbology(IAsciiCommander commander)
        {
            // All four settings share the one commander, so they act on the same reader. A setting
            // added here must also be added to MakePermanent, ClearCache and SetFactoryDefault, or
            // those calls will pass over it.
            this.GS1DataBar14 = new BarcodeConfigurationEnableDisable(commander, 61522, 1);
            this.GS1DataBarLimited = new BarcodeConfigurationEnableDisable(commander, 61523, 1);
            this.GS1DataBarExpanded = new BarcodeConfigurationEnableDisable(commander, 61524, 1);
            this.ConvertGS1DataBartoUPCEAN = new BarcodeConfigurationEnableDisable(commander, 61581, 0);
        }

        /// <summary>
        /// Permanently stores the GS1 DataBar symbology values in non-volatile memory of the reader.
        /// They persist across power cycling of the device, but it takes time to write them to memory.
        /// </summary>
        public void MakePermanent()
        {
            // Settings are stored one at a time in constructor order. If a call throws, the
            // settings above it have already been asked to store their values and the ones below
            // are never reached.
            this.GS1DataBar14.MakePermanent();
            this.GS1DataBarLimited.MakePermanent();
            this.GS1DataBarExpanded.MakePermanent();
            this.ConvertGS1DataBartoUPCEAN.MakePermanent();
        }

        /// <summary>
        /// Causes the reader to re-read the stored values whenever requested.
        /// This is especially useful if you have used e.g. <see cref="MakePermanent"/>() to store the values into non-volatile memory,
        /// but the AsciiCommander class has cached the previously read/written values while it was running.
        /// </summary>
        public void ClearCache()
        {
            // Only these four settings drop their cached values. Other symbology groups keep
            // theirs until their own ClearCache is called.
            this.GS1DataBar14.ClearCache();
            this.GS1DataBarLimited.ClearCache();
            this.GS1DataBarExpanded.ClearCache();
            this.ConvertGS1DataBartoUPCEAN.ClearCache();
        }

        /// <summary>
        /// Sets the value back to the factory default value.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Every setting in the group is reset, each with its own call. A throw part-way leaves
            // the earlier settings reset and the later ones as they were.
            this.GS1DataBar14.SetFactoryDefault();
            this.GS1DataBarLimited.SetFactoryDefault();
            this.GS1DataBarExpanded.SetFactoryDefault();
            this.ConvertGS1DataBartoUPCEAN.SetFactoryDefault();
        }
    }
}
