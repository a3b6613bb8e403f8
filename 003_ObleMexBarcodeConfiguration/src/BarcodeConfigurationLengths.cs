/*
 * Manages a pair of related length settings stored at two device addresses, with one minimum and
 * maximum shared by both. The getters read each length only when needed and cache it, and
 * SetLengths checks both values before writing either. A temporary write sets SaveRequired so
 * MakePermanent can later read each address back and store it permanently. SetFactoryDefault
 * writes both factory values permanently.
 */
namespace ObleMex.BarcodeConfiguration
{
    using ObleMex.Rfid.AsciiProtocol;

    /// <summary>
    /// Configuration values for a decoder that has two lengths
    /// </summary>
    public class BarcodeConfigurationLengths : BarcodeConfigurationBase
    {
        private int address1;
        private int address2;
        /// <summary>
        /// One range applies to both lengths. Only SetLengths checks it; values read from the
        /// device are returned as read.
        /// </summary>
        private int minValue;
        private int maxValue;
        /// <summary>
        /// Factory values need not lie within the range. Code 128 passes 0 for both, which
        /// SetLengths also accepts.
        /// </summary>
        private int factory1;
        private int factory2;
        /// <summary>
        /// Null means not yet read. Each cache is filled separately, so reading GetLength1 does not
        /// fetch length two.
        /// </summary>
        private int? length1Cache;
        private int? length2Cache;

        /// <summary>
        /// Initializes a new instance of the BarcodeConfigurationLengths class.
        /// </summary>
        /// <param name="commander">Command processor instance.</param>
        /// <param name="address1">Address for length1 values.</param>
        /// <param name="address2">Address for length2 value.</param>
        /// <param name="min">Minimum value for lengths.</param>
        /// <param name="max">Maximum value for lengths.</param>
        /// <param name="factory1">Factory default for length1 value.</param>
        /// <param name="factory2">Factory default for length2 value.</param>
        public BarcodeConfigurationLengths(IAsciiCommander commander, int address1, int address2, int min, int max, int factory1, int factory2)
        {
            this.commander = commander;
            this.address1 = address1;
            this.address2 = address2;
            this.minValue = min;
            this.maxValue = max;
            this.factory1 = factory1;
            this.factory2 = factory2;
            this.SaveRequired = false;
        }

        /// <summary>
        /// Determines if a permanent commit is required
        /// </summary>
        public bool SaveRequired { get; private set; }

        /// <summary>
        /// Gets the length one configuration value;
        /// </summary>
        public int GetLength1
        {
            get
            {
                if (this.length1Cache == null)
                {
                    // One read per cache fill; ClearCache is the only way here to force a new
                    // device read.
                    this.length1Cache = this.ReadValue(this.address1);
                    if (this.length1Cache.Value < 0)
                    {
                        // A failed read (-1) falls back to the minimum, for example 5 for Codabar,
                        // and that fallback stays cached until ClearCache.
                        this.length1Cache = this.minValue;
                    }
                }

                return this.length1Cache.Value;
            }
        }

        /// <summary>
        /// Gets the length two configuration value
        /// </summary>
        public int GetLength2
        {
            get
            {
                if (this.length2Cache == null)
                {
                    this.length2Cache = this.ReadValue(this.address2);
                    if (this.length2Cache.Value < 0)
                    {
                        // Same fallback as length one, to the shared minimum.
                        this.length2Cache = this.minValue;
                    }
                }

                return this.length2Cache.Value;
            }
        }

        /// <summary>
        /// Gets the minimum value.
        /// </summary>
        public int GetMinimumLength
        {
            get
            {
                return this.minValue;
            }
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        public int GetMaximumLength
        {
            get
            {
                return this.maxValue;
            }
        }

        /// <summary>
        /// Gets the factory default for length one configuration value.
        /// </summary>
        public int GetFactoryDefault1
        {
            get
            {
                return this.factory1;
            }
        }

        /// <summary>
        /// Gets the factory default for length two configuration value.
        /// </summary>
        public int GetFactoryDefault2
        {
            get
            {
                return this.factory2;
            }
        }

        /// <summary>
        /// Sets both length values for configuration code 
        /// If the value of either parameter is outside the range supplied by minValue and maxValue then nothing is sent to the device..
        /// </summary>
        /// <param name="length1">Length one configuration value.</param>
        /// <param name="length2">Length two configuration value.</param>
        /// <param name="readerMemory">Indicates if the configuration should be permanently stored in the reader
        /// if temporary the value will be lost when the reader is turned off.</param>
        public void SetLengths(int length1, int length2, ReaderMemory readerMemory = ReaderMemory.Temporary)
        {
            // Zero skips the range check, so 0 is accepted for either length even when the minimum
            // is above zero.
            if (length1 != 0)
            {
                if (length1 < this.minValue || length1 > this.maxValue)
                {
                    return;
                }
            }

            // Both checks run before any write, so a bad second length leaves the first unchanged
            // on the device and in the cache. For example, with range 2 to 55, SetLengths(10, 60,
            // ...) sends nothing.
            if (length2 != 0)
            {
                if (length2 < this.minValue || length2 > this.maxValue)
                {
                    return;
                }
            }

            bool permanent = readerMemory == ReaderMemory.Permanent;

            // Two separate commands with the same memory mode. The caches below take the requested
            // values.
            this.WriteValue(this.address1, length1, permanent);
            this.WriteValue(this.address2, length2, permanent);
            this.length1Cache = length1;
            this.length2Cache = length2;
            // One flag covers both addresses, so MakePermanent commits both together.
            this.SaveRequired = !permanent;
        }

        /// <summary>
        /// Updates the configuration of the reader to make configuration changes permanent.
        /// </summary>
        public void MakePermanent()
        {
            if (this.SaveRequired)
            {
                // Each address is read back and rewritten permanently. A failed read skips only
                // that address, and the flag is cleared either way.
                this.Permanent(this.address1);
                this.Permanent(this.address2);
                this.SaveRequired = false;
            }
        }

        /// <summary>
        /// Clears the internal cache so configuration is refreshed from the reader next call to GetLength1 and/or GetLength2.
        /// </summary>
        public void ClearCache()
        {
            // Clears both caches, so the next call to each getter reads its own address.
            this.length1Cache = null;
            this.length2Cache = null;
        }

        /// <summary>
        /// Sets the configuration to factory default.
        /// </summary>
        public void SetFactoryDefault()
        {
            // Writes both factory values permanently, even where one lies outside the range, and
            // leaves no pending save.
            this.WriteValue(this.address1, this.factory1, true);
            this.WriteValue(this.address2, this.factory2, true);
            this.length1Cache = this.factory1;
            this.length2Cache = this.factory2;
            this.SaveRequired = false;
        }
    }
}
