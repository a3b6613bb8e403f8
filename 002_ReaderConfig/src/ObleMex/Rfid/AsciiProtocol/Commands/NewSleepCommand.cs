using System.Collections.Generic;
using ObleMex.Rfid.AsciiProtocol.Parameters;
using ObleMex.Rfid.AsciiProtocol.Portability;

namespace ObleMex.Rfid.AsciiProtocol.Commands
{
    /// <summary>
    /// Sleep
    /// </summary>
    public class NewSleepCommand : ActionCommandBase
    {
        /// <summary>
        /// Connection mode is kept as a plain field rather than a registered parameter; CommandLine
        /// appends it by hand.
        /// </summary>
        private IParameterAndValue<TriState?> autoReconnect;
        private ConnectionModes? connectionMode;
        private IParameterAndValue<string> macAddress;

        /// <summary>
        /// Initializes a new instance of the <see cref="NewSleepCommand"/> class.
        /// </summary>
        public NewSleepCommand()
            : base(".sl")
        {
            this.Parameters.Add(autoReconnect = new ParameterEnum<TriState>("ar"));
            // The MAC address must be exactly 17 characters, e.g. "00:11:22:33:44:55".
            this.Parameters.Add(macAddress = new ParameterText("ma", 17, 17));
            // Reset leaves every parameter at its default until a caller sets it.
            this.Parameters.Reset();

            this.Response.AddHeaders("CS: ER: ME: OK: PR:");
        }

        /// <summary>
        /// Gets or sets the connection mode.
        /// </summary>
        /// <value>
        /// The connection mode.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        [Description("The connection mode")]
        [Category("Parameters")]
        public ConnectionModes? ConnectionMode
        {
            get { return this.connectionMode; }
            set { this.connectionMode = value; }
        }

        /// <summary>
        /// Gets or sets the auto-reconnect setting.
        /// </summary>
        /// <value>
        /// The auto-reconnect.
        /// </value>
        [Category("Parameters")]
        [Description("Set to true to enable auto-reconnect, set to false to disable auto-reconnect, set to null (empty string) to not change the current setting")]
        [System.ComponentModel.DefaultValue(null)]
        public TriState? AutoReconnect
        {
            get { return this.autoReconnect.Value; }
            set { this.autoReconnect.Value = value; }
        }

        /// <summary>
        /// Gets or sets the MAC address.
        /// </summary>
        /// <value>
        /// The MAC address.
        /// </value>
        [Category("Parameters")]
        [Description("The mac address")]
        [System.ComponentModel.DefaultValue("")]
        public string MacAddress
        {
            get { return this.macAddress.Value; }
            set { this.macAddress.Value = value; }
        }

        /// <summary>
        /// Gets the command line.
        /// </summary>
        /// <returns>
        /// The command line.
        /// </returns>
        public override string CommandLine()
        {
            string cmd = base.CommandLine();

            // A null mode adds no -cm option, so the reader's connection mode is left unchanged.
            switch (this.ConnectionMode)
            {
                case ConnectionModes.OFF:
                    {
                        cmd += " -cm off";  // 'no connection' mode.
                        break;
                    }

                case ConnectionModes.RFCOMM:
                    {
                        cmd += " -cm rfc";  // 'RFCOMM' connection mode.
                        break;
                    }

                case ConnectionModes.IAP:
                    {
                        cmd += " -cm iap";  // 'IAP' connection mode (for connecting to iOS devices).
                        break;
                    }
            }

            return cmd;
        }

        /// <summary>
        /// Validates and parses the parameters.
        /// </summary>
        /// <param name="parameterLine">The parameter line.</param>
        /// <param name="parameters">The parameters.</param>
        /// <returns></returns>
        protected override ICollection<string> ValidateAndParseParameters(string parameterLine, out System.Collections.Generic.IEnumerable<string> parameters)
        {
            var errors = base.ValidateAndParseParameters(parameterLine, out parameters);

            // If several "cm" values are present, the last one matching wins.
            foreach (var param in parameters)
            {
                if (param == "cm off")
                {
                    this.ConnectionMode = ConnectionModes.OFF;
                }

                if (param == "cm rfc")
                {
                    this.ConnectionMode = ConnectionModes.RFCOMM;
                }

                if (param == "cm iap")
                {
                    this.ConnectionMode = ConnectionModes.IAP;
                }
            }

            errors.Clear();     // sl doesn't provide a valid response
            return errors;
        }
    }
}
