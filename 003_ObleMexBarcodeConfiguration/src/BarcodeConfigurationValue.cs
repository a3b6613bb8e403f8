/*
 * Represents one numeric device setting with a minimum, maximum and factory value, cached after
 * the first read. GetValue reads only when the cache is empty and falls back to the minimum if the
 * read fails. SetValue checks the range, then writes and caches the value. A temporary write sets
 * SaveRequired so MakePermanent can later read the value back and store it permanently.
 */
namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;


    /// <summary>
    /// Configuration of simple numerical values
    /// </summary>
    public class BarcodeConfigurationValue : BarcodeConfigurationBase
    {
        private readonly int address;
        /// <summary>
        /// Only SetValue enforces the range, and zero is exempt from it. Values read from the
        /// device are returned as read.
        /// </summary>
        private readonly int minValue;
        private readonly int maxValue;
        private readonly int factory;
        /// <summary>
        /// Null means not yet read; ClearCache restores null.
        /// </summary>
        private int? valueCache;

        /// <summary>
        /// Initialises a new instance of the BarcodeConfigurationValue class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        /// <param name="address">Configuration address value.</param>
        /// <param name="min">Minimum value.</param>
        /// <param name="max">Maximum value.</param>
        /// <param name="factory">Factory setting for value.</param>
        public BarcodeConfigurationValue(IAsciiCommander commander, int address, int min, int max, int factory)
        {
            this.commander = commander;
            this.address = address;
            this.minValue = min;
            this.maxValue = max;
            this.factory = factory;
            this.SaveRequired = false;
        }

        /// <summary>
        /// Determines if a permanent commit is required
        /// </summary>
        public bool SaveRequired { get; private set; }

        /// <summary>
        /// Gets the configuration value.
        /// </summary>
        public int GetValue
        {
            get
            {
                if (this.valueCache == null)
                {
                    this.valueCache = this.ReadValue(this.address);
                    if (this.valueCache.Value < 0)
                    {
                        // A failed read returns -1, which is replaced by the minimum and then
                        // stays cached. For a 0-to-2 setting the fallback is 0.
                        this.valueCache = this.minValue;
                    }
                }

                return this.valueCache.Value;
            }
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        public int GetMinimumValue
        {
            get
            {
                return this.minValue;
            }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        public int GetMaximumValue
        {
            get
            {
                return this.maxValue;
            }
        }

        /// <summary>
        /// Gets the factory default setting.
        /// </summary>
        public int GetFactoryDefault
        {
            get
            {
                return this.factory;
            }
        }
        /// <summary>
        /// Sets the configuration value.
        /// The value must lie between the minimum and maximum value supplied in the constructor for this object.
        /// </summary>
        /// <param name="value">Configuration value to be set.</param>
        /// <param name="readerMemory">Indicates if the configuration should be permanently stored in the reader
        /// if temporary the value will be lost when the reader is turned off.</param>
        public void SetValue(int value, ReaderMemory readerMemory = ReaderMemory.Temporary)
        {
            // Zero skips the range check. With range 2 to 20, SetValue(0, ...) is written but
            // SetValue(1, ...) returns without sending anything.
            if (value != 0)
            {
                if (value < this.minValue || value > this.maxValue)
                {
                    return;
                }
            }

            bool permanent = readerMemory == ReaderMemory.Permanent;

            // Any value other than ReaderMemory.Permanent sends a temporary write.
            this.WriteValue(this.address, value, permanent);
            this.valueCache = value;
            // The cache holds the requested value, so GetValue answers without a device read.
            this.SaveRequired = !permanent;
        }

        /// <summary>
        /// Updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        public void MakePermanent()
        {
            // Does nothing unless the last change was temporary. Otherwise it reads the device
            // value back and rewrites it permanently.
            if (this.SaveRequired)
            {
                this.Permanent(this.address);
                this.SaveRequired = false;
            }
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to GetValue.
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
            // Writes permanently, so SaveRequired is cleared and no MakePermanent is needed.
            this.WriteValue(this.address, this.factory, true);
            this.valueCache = this.factory;
            this.SaveRequired = false;
        }
    }
}
