/*
 * Supplies the shared read, write and make-permanent steps for the configuration classes, each
 * sending one ConfigureBarcodeCommand through the commander. Reads report failure as -1 and writes
 * report it as false, so exceptions from Execute do not escape these helpers. Permanent combines a
 * read with a permanent write.
 */
using ObleMex.Rfid.AsciiProtocol;


namespace ObleMex.BarcodeConfiguration
{
    /// <summary>
    /// Base class for barcode configuration functionality.
    /// </summary>
    public abstract class BarcodeConfigurationBase
    {
        /// <summary>
        /// Each configuration object gets its own command instance and reuses it for every call, so
        /// Address, Value and IsWritePermanent are set before each Execute.
        /// </summary>
        protected ConfigureBarcodeCommand configureBarcode = new ConfigureBarcodeCommand();
        protected IAsciiCommander commander;

        /// <summary>
        /// Read a value from the ConfigureBarcodeCommand command.
        /// </summary>
        /// <returns>Value read, or -1 if couldn't read it.</returns>
        protected int ReadValue(int address)
        {
            configureBarcode.Address = address;
            // A null IsWritePermanent selects read mode: the command line carries -r and the
            // response handler parses the value.
            configureBarcode.IsWritePermanent = null;

            try
            {
                commander.Execute(configureBarcode);
                return configureBarcode.Value;
            }
            catch
            {
                // Any exception maps to -1, which the callers replace with a fallback such as
                // disabled or the minimum value.
                return -1;
            }
        }


        /// <summary>
        /// Write a value using the ConfigureBarcodeCommand command.
        /// </summary>
        /// <param name="perm">Save value permanently</param>
        /// <returns>true if successful, otherwise false.</returns>
        protected bool WriteValue(int address, int value, bool perm)
        {
            configureBarcode.Address = address;
            configureBarcode.Value = value;
            configureBarcode.IsWritePermanent = perm;

            try
            {
                commander.Execute(configureBarcode);
                return true;
            }
            catch
            {
                return false;
            }
        }


        /// <summary>
        /// Make a configuration value permanent.
        /// </summary>
        /// <param name="address">Configuration address to make permanent.</param>
        protected void Permanent(int address)
        {
            // Reads the value currently active on the device and writes it back permanently, so a
            // temporary change becomes the stored one. If the read fails, nothing is written.
            int permanentValue = ReadValue(address);
            if (permanentValue < 0)
            {
                return;
            }

            WriteValue(address, permanentValue, true);
        }
    }
}
