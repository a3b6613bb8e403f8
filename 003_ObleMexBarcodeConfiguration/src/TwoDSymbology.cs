/*
 * Groups twelve 2D reader settings: eight on/off switches and four numeric values limited to 0
 * through 2. The members share the commander, but each owns its cache and pending-save flag. The
 * three bulk methods apply one operation to every member in declaration order, and each member
 * sends its own commands.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// 2D symbology barcode configuration.
    /// </summary>
    public class TwoDSymbology
    {
        /// <summary>
        /// Properties are assigned only in the constructor, and the private setters stop callers
        /// replacing a member, so the bulk methods act on the same objects for the life of the
        /// instance.
        /// </summary>
        public BarcodeConfigurationEnableDisable PDF417 { get; private set; }
        public BarcodeConfigurationEnableDisable MicroPDF417 { get; private set; }
        public BarcodeConfigurationEnableDisable Code128Emulation { get; private set; }
        public BarcodeConfigurationEnableDisable DataMatrix { get; private set; }
        public BarcodeConfigurationValue DataMatrixInverse { get; private set; }
        public BarcodeConfigurationValue DecodeMirrorImages { get; private set; }
        public BarcodeConfigurationEnableDisable Maxicode { get; private set; }
        public BarcodeConfigurationEnableDisable QRCode { get; private set; }
        public BarcodeConfigurationValue QRInverse { get; private set; }
        public BarcodeConfigurationEnableDisable MicroQR { get; private set; }
        public BarcodeConfigurationEnableDisable Aztec { get; private set; }
        public BarcodeConfigurationValue AztecInverse { get; private set; }

        /// <summary>
        /// Initialises a new instance of the TwoDSymbology class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        public TwoDSymbology(IAsciiCommander commander)
        {
            // Short addresses such as 0x0F are sent as two hex digits and long ones such as
            // 0x0000F024 as four. Factory value 1 means a factory reset leaves that family
            // enabled.
            this.PDF417 = new BarcodeConfigurationEnableDisable(commander, 0x0F, 1);
            this.MicroPDF417 = new BarcodeConfigurationEnableDisable(commander, 0xE3, 0);
            this.Code128Emulation = new BarcodeConfigurationEnableDisable(commander, 0x7B, 0);
            this.DataMatrix = new BarcodeConfigurationEnableDisable(commander, 0x0000F024, 1);
            // Each inverse or mirror setting takes 0, 1 or 2 and resets to 0. SetValue(5, ...) is
            // dropped without a command.
            this.DataMatrixInverse = new BarcodeConfigurationValue(commander, 0x0000F14C, 0, 0x02, 0);
            this.DecodeMirrorImages = new BarcodeConfigurationValue(commander, 0x0000F119, 0, 0x02, 0);
            this.Maxicode = new BarcodeConfigurationEnableDisable(commander, 0x0000F026, 1);
            this.QRCode = new BarcodeConfigurationEnableDisable(commander, 0x0000F025, 1);
            this.QRInverse = new BarcodeConfigurationValue(commander, 0x0000F14B, 0, 0x02, 0);
            this.MicroQR = new BarcodeConfigurationEnableDisable(commander, 0x0000F13D, 1);
            this.Aztec = new BarcodeConfigurationEnableDisable(commander, 0x0000F13E, 1);
            this.AztecInverse = new BarcodeConfigurationValue(commander, 0x0000F14D, 0, 0x02, 0);
        }

        /// <summary>
        /// Make configuration changes from the set* functions permanent.  The IsWritePermanent arguments should
        /// have been set to false for this to have any effect.
        /// </summary>
        public void MakePermanent()
        {
            // Each member checks its own SaveRequired flag. Only members changed with something
            // other than ReaderMemory.Permanent since their last permanent write are read back and
            // rewritten permanently.
            this.PDF417.MakePermanent();
            this.MicroPDF417.MakePermanent();
            this.Code128Emulation.MakePermanent();
            this.DataMatrix.MakePermanent();
            this.DataMatrixInverse.MakePermanent();
            this.DecodeMirrorImages.MakePermanent();
            this.Maxicode.MakePermanent();
            this.QRCode.MakePermanent();
            this.QRInverse.MakePermanent();
            this.MicroQR.MakePermanent();
            this.Aztec.MakePermanent();
            this.AztecInverse.MakePermanent();
        }

        /// <summary>
        /// This clears the internal cached configuration values, allowing them to be reread.
        /// </summary>
        public void ClearCache()
        {
            // Only drops cached values. Nothing is sent until a getter next reads from the device,
            // once per member.
            this.PDF417.ClearCache();
            this.MicroPDF417.ClearCache();
            this.Code128Emulation.ClearCache();
            this.DataMatrix.ClearCache();
            this.DataMatrixInverse.ClearCache();
            this.DecodeMirrorImages.ClearCache();
            this.Maxicode.ClearCache();
            this.QRCode.ClearCache();
            this.QRInverse.ClearCache();
            this.MicroQR.ClearCache();
            this.Aztec.ClearCache();
            this.AztecInverse.ClearCache();
        }

        /// <summary>
        /// This sets all the enable/disable properties on this object to their factory defaults.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Sends one permanent write per member, twelve in all, and sets each cache to its
            // factory value. PDF417, DataMatrix, Maxicode, QRCode, MicroQR and Aztec end enabled;
            // the rest end at 0.
            this.PDF417.SetFactoryDefault();
            this.MicroPDF417.SetFactoryDefault();
            this.Code128Emulation.SetFactoryDefault();
            this.DataMatrix.SetFactoryDefault();
            this.DataMatrixInverse.SetFactoryDefault();
            this.DecodeMirrorImages.SetFactoryDefault();
            this.Maxicode.SetFactoryDefault();
            this.QRCode.SetFactoryDefault();
            this.QRInverse.SetFactoryDefault();
            this.MicroQR.SetFactoryDefault();
            this.Aztec.SetFactoryDefault();
            this.AztecInverse.SetFactoryDefault();
        }
    }
}
