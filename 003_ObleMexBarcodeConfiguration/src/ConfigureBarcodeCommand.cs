/*
 * Builds and parses the device command that reads or writes one barcode configuration value at a
 * numeric address. IsWritePermanent sets the mode: null builds a read with -r, true a permanent
 * write with -wp and false a temporary write with -wt, with address and value in hex. In read mode
 * the response handler parses the XB line into Value. In write modes responses are not parsed, so
 * Value keeps what was written.
 */
namespace ObleMex.BarcodeConfiguration
{
    using System;
    using System.Text;
    using ObleMex.Rfid.AsciiProtocol;
    using ObleMex.Rfid.AsciiProtocol.Commands;
    using ObleMex.Rfid.AsciiProtocol.Parameters;

    /// <summary>
    /// Sends an ASCII command to configure barcode setting for an RFID module.
    /// </summary>
    public class ConfigureBarcodeCommand : AsciiCommandBase
    {
        /// <summary>
        /// Backs ReadParameters and is added to Parameters as the p flag, so it passes through
        /// Parameters.AppendToCommandLine when each line is built.
        /// </summary>
        private ParameterBool readParameters;
        private int address;
        private bool? isWritePermanent;
        private int value;

        /// <summary>
        /// Initialises a new instance of the ConfigureBarcodeCommand class.
        /// </summary>
        public ConfigureBarcodeCommand()
            : base(".xb")
        {
            this.Parameters.Add(this.readParameters = new ParameterBool("p"));
            this.Response.ReceivedLine += (sender, e) =>
                {
                    // Only read mode parses the reply; write replies leave Value unchanged.
                    if (!this.IsWritePermanent.HasValue)
                    {
                        if (e.Line.IsCommandStarted())
                        {
                            // Value is reset to -1 when a response starts, so a reply with no XB
                            // line leaves -1, which ReadValue returns as a failure.
                            this.Value = -1;
                        }
                        else if (e.Line.HasHeader("XB"))
                        {
                            // The value must start with 0x in either case, and the rest is parsed
                            // as hex; for example, 0x0E gives 14.
                            if (e.Line.Value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                            {
                                try
                                {
                                    this.Value = int.Parse(e.Line.Value.Substring(2), System.Globalization.NumberStyles.HexNumber, Constants.CommandFormatProvider);
                                }
                                catch (FormatException exception)
                                {
                                    throw new FormatException("XB response is expected to be in the format 0xnn", exception);
                                }
                            }
                            else
                            {
                                // Any other form raises FormatException. If that reaches ReadValue
                                // through Execute, it becomes -1.
                                throw new FormatException("XB response is expected to be in the format 0xnn");
                            }
                        }
                    }
                };
        }

        /// <summary>
        /// Gets or sets a value indicating whether ConfigureBarcodeCommand returns the current setting for the current mode or whether it executes as set.
        /// </summary>
        public bool ReadParameters
        {
            get { return this.readParameters.Value; }
            set { this.readParameters.Value = value; }
        }

        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        public int Address
        {
            get { return this.address; }
            set { this.address = value; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is write permanent.
        /// </summary>
        public bool? IsWritePermanent
        {
            get { return this.isWritePermanent; }
            set { this.isWritePermanent = value; }
        }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public int Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        /// <summary>
        /// Return a command line to send to the device.
        /// </summary>
        /// <returns>ASCII command line.</returns>
        public override string CommandLine()
        {
            StringBuilder builder = new StringBuilder();

            // The match line is captured before parameters and switches are appended, so response
            // matching uses only the base command text.
            this.BuildCommandLine(builder);
            (this.Response as AsciiResponder).MatchCommandLine = builder.ToString();
            this.Parameters.AppendToCommandLine(builder);
            if (!this.IsWritePermanent.HasValue)
            {
                // Addresses below 256 use two hex digits and larger ones four: address 0x12 reads
                // as " -r12", and 0x0000F16B as " -rF16B".
                string format = (this.address < 256) ? " -r{0:X2}" : " -r{0:X4}";
                builder.AppendFormat(format, this.address);
            }
            else
            {
                if (this.IsWritePermanent.Value)
                {
                    // Value uses at least two hex digits. Writing 5 permanently to 0x12 gives "
                    // -wp1205", and writing 10 to 0x0000F14A gives " -wpF14A0A".
                    string format = (this.address < 256) ? " -wp{0:X2}{1:X2}" : " -wp{0:X4}{1:X2}";
                    builder.AppendFormat(format, this.address, this.Value);
                }
                else
                {
                    // Same layout with -wt for a temporary write; for example, value 1 at 0x08
                    // gives " -wt0801".
                    string format = (this.address < 256) ? " -wt{0:X2}{1:X2}" : " -wt{0:X4}{1:X2}";
                    builder.AppendFormat(format, this.address, this.Value);
                }
            }

            // The finished line is both stored in LastCommandLine and returned.
            this.LastCommandLine = builder.ToString();
            return this.LastCommandLine;
        }
    }
}
