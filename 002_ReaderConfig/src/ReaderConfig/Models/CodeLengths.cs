using System;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

namespace ReaderConfig.Models
{
    public class CodeLengths
    {
        public String Title { get; set; }           // the symbology name
        public String CallerID { get; set; }        // tells consumer name of the symbology instance

        public int Mimimum { get; set; }            // length minimum within a range
        public int Maximum { get; set; }            // length maximum within a range
        public int Length1 { get; set; }            // length #1
        public int Length2 { get; set; }            // length #2

        /// <summary>
        /// Raised only by an explicit OnLengthsChanged call; setting the length properties does not
        /// raise it.
        /// </summary>
        public event EventHandler<EventArgs> LengthsChanged;

        public virtual void OnLengthsChanged()
        {
            var handler = LengthsChanged;
            if (handler != null)
                handler(this, new EventArgs());
        }

        public enum LengthOptions
        {
            OneDiscrete,
            TwoDiscrete,
            WithinRange,
            Any
        }

        // write a string describing the incoming code lengths fields
        public static String CodeLengthDescription(int L1, int L2)
        {
            // An unknown mode falls through to "Any Length" through the shared default label.
            switch (CodeLengthMode(L1, L2))
            {
                default:
                case LengthOptions.Any:
                    return "Any Length";

                case LengthOptions.OneDiscrete:
                    return "One Discrete Length (" + L1.ToString() + ")";

                case LengthOptions.TwoDiscrete:
                    return "Two Discrete Lengths (" + L1.ToString() + ", " + L2.ToString() + ")";

                case LengthOptions.WithinRange:
                    return "Length Within Range (" + L1.ToString() + "-" + L2.ToString() + ")";
            }
        }

        // return the mode based on the incoming length fields
        public static LengthOptions CodeLengthMode(int L1, int L2)
        {
            // Rules in order: 0,0 is Any; L1>0 with L2 0 is one length; L1>L2 is two discrete
            // lengths, e.g. 12,8; L1<L2 is a range, e.g. 4,20 gives "4-20"; L1==L2 is one length.
            if (L1 == 0 && L2 == 0)         // If 1st and 2nd length are both = 0
            {
                return LengthOptions.Any;
            }
            else if (L1 > 0 && L2 == 0)     // else if 1st length !=0, and 2nd length = 0
            {
                return LengthOptions.OneDiscrete;
            }
            else if (L1 > L2)               // else if 1st length greater than the 2nd length
            {
                // A negative L2 with a larger L1 also lands here.
                return LengthOptions.TwoDiscrete;
            }
            else if (L1 < L2)               // else if the 1st length is less than the 2nd length
            {
                return LengthOptions.WithinRange;
            }
            else                            // else if the 1st length equals the 2nd length
            {
                return LengthOptions.OneDiscrete;
            }
        }
    }
}
