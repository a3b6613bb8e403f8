/*
 * Represents one device setting at a fixed address that is either on or off, and caches its last
 * known state. IsEnabled reads from the device only when the cache is empty, while Enable and
 * Disable write the value and update the cache. A temporary write sets SaveRequired so that a
 * later MakePermanent can read the value back and store it permanently. SetFactoryDefault writes
 * the factory value permanently and clears that flag.
 */
namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;


    /// <summary>
    /// Configuration values that can be true of false, for enable/disable symbologies
    /// </summary>
    public class BarcodeConfigurationEnableDisable : BarcodeConfigurationBase
    {
        private readonly int address;
        private readonly int factory;
        /// <summary>
        /// Null means not yet read. ClearCache restores null so the next IsEnabled asks the device.
        /// </summary>
        private int? valueCache;

        /// <summary>
        /// Initialises a new instance of the BarcodeConfigurationEnableDisable class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        /// <param name="address">Configuration address value.</param>
        /// <param name="factory">Factory setting for value.</param>
        public BarcodeConfigurationEnableDisable(IAsciiCommander commander, int address, int factory)
        {
            this.commander = commander;
            this.address = address;
            this.factory = factory;
            this.SaveRequired = false;
        }

        /// <summary>
        /// This indicates if the reader requires saving.
        /// </summary>
        public bool SaveRequired { get; private set; }

        /// <summary>
        /// Gets a value indicating whether the factory default is enabled.
        /// </summary>
        public bool GetFactoryDefault
        {
            get
            {
                // Any nonzero factory value counts as enabled. The symbology classes shown pass 0
                // or 1.
                return this.factory != 0;
            }
        }

        /// <summary>
        /// Find out if the configuration value is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                if (!this.valueCache.HasValue)
                {
                    this.valueCache = this.ReadValue(this.address);
                    // A failed read returns -1, which is cached as 0. The setting then reports
                    // disabled and is not read again until ClearCache.
                    if (this.valueCache.Value < 0)
                    {
                        this.valueCache = 0;
                    }
                }

                // Any nonzero device value counts as enabled; for example, 2 gives true.
                return this.valueCache != 0;
            }
        }

        /// <summary>
        /// Configuration code to enable something.
        /// </summary>
        /// <param name="readerMemory">Indicates if the configuration should be permanently stored in the reader.
        /// if false the value will be lost when the reader is turned off.</param>

        public void Enable(ReaderMemory readerMemory = ReaderMemory.Temporary)
        {
            // Only ReaderMemory.Permanent writes permanently. Any other value produces a temporary
            // write.
            bool permanent = readerMemory == ReaderMemory.Permanent;

            this.WriteValue(this.address, 1, permanent);
            // Setting the cache here lets IsEnabled answer without another device read.
            this.valueCache = 1;
            // A temporary write leaves SaveRequired true until MakePermanent, SetFactoryDefault or
            // a later permanent Enable or Disable clears it.
            this.SaveRequired = !permanent;
        }

        /// <summary>
        /// Configuration code to disable something.
        /// </summary>
        /// <param name="readerMemory">Indicates if the configuration should be permanently stored in the reader.
        /// if false the value will be lost when the reader is turned off.</param>
        public void Disable(ReaderMemory readerMemory = ReaderMemory.Temporary)
        {
            bool permanent = readerMemory == ReaderMemory.Permanent;

            this.WriteValue(this.address, 0, permanent);
            this.valueCache = 0;
            this.SaveRequired = !permanent;
        }

        /// <summary>
        /// Updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        public void MakePermanent()
        {
            // Returns without sending anything if no temporary change is pending.
            if (this.SaveRequired)
            {
                this.Permanent(this.address);
                this.SaveRequired = false;
            }
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to IsEnabled.
        /// </summary>
        public void ClearCache()
        {
            this.valueCache = null;
        }

        /// <summary>
        /// Sets the configuration to factory default.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Always writes permanently, so SaveRequired is cleared and no MakePermanent is needed
            // afterwards.
            this.WriteValue(this.address, this.factory, true);
            this.valueCache = this.factory;
            this.SaveRequired = false;
        }
    }
}
