/*
 * Holds one configuration object for each symbology group listed below, all built around the same
 * commander, so every group sends its commands through one connection.
 */
using ObleMex.BarcodeConfiguration;
using ObleMex.Rfid.AsciiProtocol;

namespace ReaderConfig.Models
{
    public class AllSymbologies
    {
        public UpcEanSymbology Symb_UpcEan;
        public Code128Symbology Symb_Code128;
        public Code39Symbology Symb_Code39;
        public Code93Symbology Symb_Code93;
        public Code11Symbology Symb_Code11;
        public ITFSymbology Symb_ITF;
        public DTFSymbology Symb_DTF;
        public CodabarSymbology Symb_Codabar;
        public MSISymbology Symb_MSI;
        public CTFSymbology Symb_CTF;
        public MTFSymbology Symb_MTF;
        public KTFSymbology Symb_KTF;
        public Inverse1DSymbology Symb_Inverse1D;
        public PostalSymbology Symb_Postal;
        public GS1DataBarSymbology Symb_GS1DataBar;
        public CompositeSymbology Symb_Composite;
        public TwoDSymbology Symb_TwoD;
        public MiscellaneousSymbology Symb_Miscellaneous;

        /// <summary>
        /// Assigns every field. When the container resolves this class, the commander comes from
        /// the IAsciiCommander factory registered in ViewModelLocator. Because SimpleIoc caches
        /// what it resolves, each consumer that gets AllSymbologies from the container receives
        /// this same set of objects.
        /// </summary>
        public AllSymbologies(IAsciiCommander commander)
        {
            Symb_UpcEan = new UpcEanSymbology(commander);
            Symb_Code128 = new Code128Symbology(commander);
            Symb_Code39 = new Code39Symbology(commander);
            Symb_Code93 = new Code93Symbology(commander);
            Symb_Code11 = new Code11Symbology(commander);
            Symb_ITF = new ITFSymbology(commander);
            Symb_DTF = new DTFSymbology(commander);
            Symb_Codabar = new CodabarSymbology(commander);
            Symb_MSI = new MSISymbology(commander);
            Symb_CTF = new CTFSymbology(commander);
            Symb_MTF = new MTFSymbology(commander);
            Symb_KTF = new KTFSymbology(commander);
            Symb_Inverse1D = new Inverse1DSymbology(commander);
            Symb_Postal = new PostalSymbology(commander);
            Symb_GS1DataBar = new GS1DataBarSymbology(commander);
            Symb_Composite = new CompositeSymbology(commander);
            Symb_TwoD = new TwoDSymbology(commander);
            Symb_Miscellaneous = new MiscellaneousSymbology(commander);
        }
    }
}
