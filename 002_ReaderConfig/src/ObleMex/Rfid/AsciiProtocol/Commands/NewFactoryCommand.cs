using System.Collections.Generic;
using ObleMex.Rfid.AsciiProtocol.Parameters;
using ObleMex.Rfid.AsciiProtocol.Portability;

namespace ObleMex.Rfid.AsciiProtocol.Commands
{
    /// <summary>
    /// Factory defaults
    /// </summary>
    public class NewFactoryCommand : ActionCommandBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NewFactoryCommand"/> class.
        /// </summary>
        public NewFactoryCommand()
            : base(".fd")
        {
            // Reset runs before any mode is chosen, so only the -ep option added in CommandLine
            // carries a setting.
            this.Parameters.Reset();

            this.Response.AddHeaders("CS: ER: ME: OK: PR:");
        }

        /// <summary>
        /// Gets or sets the epoploq mode.
        /// </summary>
        /// <value>
        /// The epoploq mode.
        /// </value>
        [System.ComponentModel.DefaultValue(null)]
        [Description("The epoploq mode")]
        [Category("Parameters")]
        public EpoploqModes? EpoploqMode
        {
            get;
            set;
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

            // A null mode adds no -ep option, so the command is a plain factory reset.
            switch (this.EpoploqMode)
            {
                case EpoploqModes.CHARGEONLY:
                    {
                        cmd += " -ep co";    // charge only
                        break;
                    }

                case EpoploqModes.CHARGEDATA:
                    {
                        cmd += " -ep cd";    // charge data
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

            // Checks each parsed parameter; if both "ep co" and "ep cd" are present, the later one
            // wins.
            foreach (var param in parameters)
            {
                if (param == "ep co")
                {
                    this.EpoploqMode = EpoploqModes.CHARGEONLY;
                }

                if (param == "ep cd")
                {
                    this.EpoploqMode = EpoploqModes.CHARGEDATA;
                }
            }

            // All validation errors are discarded, so any parameter line is accepted.
            errors.Clear();
            return errors;
        }
    }
}
