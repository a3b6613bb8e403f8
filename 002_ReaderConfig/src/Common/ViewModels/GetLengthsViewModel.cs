/*
 * Lets the user choose how code lengths are limited (any length, one exact length, two exact
 * lengths, or a range) and edits the two lengths held in a shared CodeLengths object. Shown copies
 * the stored lengths in and picks the mode they imply, and SetMode turns a command string into a
 * mode. The Mode setter enables the length fields and clamps them to the limits from CodeLengths.
 * In range mode, the Length1 and Length2 setters keep Length1 below Length2. ExecuteOK writes the
 * lengths back in the order each mode expects, tells CodeLengths they changed, and navigates back.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight.Views;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using ReaderConfig.Models;

namespace Common.ViewModels
{
    public class GetLengthsViewModel : ViewModelBase, ILifeCycle
    {
        public GetLengthsViewModel(INavigationService navigator, CodeLengths lengthsdata)
        {
            this.navigator = navigator;
            this.lengthsdata = lengthsdata;

            SetModeCommand = new RelayCommand<string>(SetMode);
            OKCommand = new RelayCommand(ExecuteOK);
        }

        public static string NavigationKey
        {
            get { return "GetLengthsPage"; }
        }
        public ICommand SetModeCommand { get; private set; }
        public ICommand OKCommand { get; private set; }

        /// <summary>
        /// Reloads from the shared data each time the page is shown, so values left from an earlier
        /// visit are overwritten. The mode left from that visit is first set to Any, whose lengths
        /// do not move each other, so the stored lengths load unchanged. Mode is set last because
        /// its setter clamps Length1 and Length2 to the limits.
        /// </summary>
        public void Shown()
        {
            Title = lengthsdata.Title;
            Mode = CodeLengths.LengthOptions.Any;
            Length1 = lengthsdata.Length1;
            Length2 = lengthsdata.Length2;

            Mode = CodeLengths.CodeLengthMode(Length1, Length2);
        }

        public void Hidden()
        {
        }

        private void SetMode(string mode)
        {
            // Any unknown string selects Any, the same as "ANY", which disables both lengths.
            switch (mode)
            {
                case "ODL":
                    Mode = CodeLengths.LengthOptions.OneDiscrete;
                    break;
                case "TDL":
                    Mode = CodeLengths.LengthOptions.TwoDiscrete;
                    break;
                case "LWR":
                    Mode = CodeLengths.LengthOptions.WithinRange;
                    break;
                case "ANY":
                default:
                    Mode = CodeLengths.LengthOptions.Any;
                    break;
            }
        }

        private void ExecuteOK()
        {
            // The stored order depends on the mode. With two exact lengths the larger is stored
            // first, and for a range the smaller is stored first; lengths a mode does not use are
            // stored as 0. For example, entries of 8 and 12 are stored as 12 and 8 for two exact
            // lengths, but as 8 and 12 for a range.
            switch (Mode)
            {
                case CodeLengths.LengthOptions.OneDiscrete:
                    lengthsdata.Length1 = Length1;
                    lengthsdata.Length2 = 0;
                    break;

                case CodeLengths.LengthOptions.TwoDiscrete:
                    lengthsdata.Length1 = Math.Max(Length1, Length2);
                    lengthsdata.Length2 = Math.Min(Length1, Length2);
                    break;

                case CodeLengths.LengthOptions.WithinRange:
                    lengthsdata.Length1 = Math.Min(Length1, Length2);
                    lengthsdata.Length2 = Math.Max(Length1, Length2);
                    break;

                case CodeLengths.LengthOptions.Any:
                    lengthsdata.Length1 = 0;
                    lengthsdata.Length2 = 0;
                    break;
            }

            // OnLengthsChanged runs only after both lengths are stored, and before navigating
            // back.
            lengthsdata.OnLengthsChanged();
            navigator.GoBack();
        }

        // The Mode controls the other properties in this view model.
        public CodeLengths.LengthOptions Mode
        {
            get { return mode; }
            set
            {
                // The field is set before the switch, so the Length1 and Length2 setters called
                // below already see the new mode.
                Set(ref mode, value);
                switch (mode)
                {
                    case CodeLengths.LengthOptions.OneDiscrete:
                        L1Enabled = true;
                        L1Minimum = lengthsdata.Mimimum;
                        L1Maximum = lengthsdata.Maximum;
                        // limit Length1 to between new Minimum and Maximum
                        if (Length1 < L1Minimum)
                            Length1 = L1Minimum;
                        if (Length1 > L1Maximum)
                            Length1 = L1Maximum;
                        L2Enabled = false;
                        break;
                    case CodeLengths.LengthOptions.TwoDiscrete:
                        L1Enabled = true;
                        L1Minimum = lengthsdata.Mimimum;
                        L1Maximum = lengthsdata.Maximum;
                        // limit Length1 to between new Minimum and Maximum
                        if (Length1 < L1Minimum)
                            Length1 = L1Minimum;
                        if (Length1 > L1Maximum)
                            Length1 = L1Maximum;

                        L2Enabled = true;
                        L2Minimum = lengthsdata.Mimimum;
                        L2Maximum = lengthsdata.Maximum;
                        // limit Length2 to between new Minimum and Maximum
                        if (Length2 < L2Minimum)
                            Length2 = L2Minimum;
                        if (Length2 > L2Maximum)
                            Length2 = L2Maximum;

                        break;
                    case CodeLengths.LengthOptions.WithinRange:
                        // ensure Length2 > Length1
                        if (Length1 > Length2)
                        {
                            // The swap goes through the setters, which already keep the order.
                            // With 20 and 5, setting Length1 to 5 pushes Length2 to 6, then
                            // Length2 becomes 20, leaving 5 and 20.
                            int temp = Length1;
                            Length1 = Length2;
                            Length2 = temp;
                        }
                        // Equal lengths are moved apart by one each way, so 10 and 10 become 9 and
                        // 11.
                        if (Length1 == Length2)
                        {
                            --Length1;
                            ++Length2;
                        }

                        L1Enabled = true;
                        L1Minimum = lengthsdata.Mimimum;
                        // Length1 stops one below the maximum and Length2 starts one above the
                        // minimum, so a strictly larger Length2 always fits. With limits of 1 and
                        // 255, lengths of 255 and 255 first become 254 and 256, and then Length2
                        // is clamped to 255.
                        L1Maximum = lengthsdata.Maximum - 1;
                        // limit Length1 to between new Minimum and Maximum
                        if (Length1 < L1Minimum)
                            Length1 = L1Minimum;
                        if (Length1 > L1Maximum)
                            Length1 = L1Maximum;

                        L2Enabled = true;
                        L2Minimum = lengthsdata.Mimimum + 1;
                        L2Maximum = lengthsdata.Maximum;
                        // limit Length2 to between new Minimum and Maximum
                        if (Length2 < L2Minimum)
                            Length2 = L2Minimum;
                        if (Length2 > L2Maximum)
                            Length2 = L2Maximum;

                        break;
                    case CodeLengths.LengthOptions.Any:
                        // The lengths keep their values but are disabled; ExecuteOK stores zeros
                        // for this mode.
                        L1Enabled = false;
                        L2Enabled = false;
                        break;
                }
            }
        }

        public string Title { get { return title; } set { Set(ref title, value); } }

        public int L1Minimum { get { return l1Minimum; } set { Set(ref l1Minimum, value); } }
        public int L1Maximum { get { return l1Maximum; } set { Set(ref l1Maximum, value); } }
        public int L2Minimum { get { return l2Minimum; } set { Set(ref l2Minimum, value); } }
        public int L2Maximum { get { return l2Maximum; } set { Set(ref l2Maximum, value); } }

        public int Length1
        {
            get { return length1; }
            set
            {
                Set(ref length1, value);
                // In range mode, moving one length past the other pushes the other one along. For
                // example, setting Length1 to 30 while Length2 is 20 makes Length2 31. The nested
                // setter's check then fails, so the calls stop.
                if (Mode == CodeLengths.LengthOptions.WithinRange)
                    if (length1 >= length2)
                        Length2 = length1 + 1;
            }
        }
        public int Length2
        {
            get { return length2; }
            set
            {
                Set(ref length2, value);
                // This mirrors Length1: setting Length2 to 4 while Length1 is 10 makes Length1 3.
                if (Mode == CodeLengths.LengthOptions.WithinRange)
                    if (length2 <= length1)
                        Length1 = length2 - 1;
            }
        }
        public bool L1Enabled { get { return l1Enabled; } set { Set(ref l1Enabled, value); } }
        public bool L2Enabled { get { return l2Enabled; } set { Set(ref l2Enabled, value); } }

        private INavigationService navigator;
        private CodeLengths lengthsdata;

        private bool l1Enabled;
        private bool l2Enabled;
        private CodeLengths.LengthOptions mode = CodeLengths.LengthOptions.Any;
        private String title = "Lengths";
        /// <summary>
        /// Limits of 1 to 255 and lengths of 1 and 255 hold until Shown loads the stored lengths.
        /// The limits change only when a mode other than Any is chosen.
        /// </summary>
        private int l1Minimum = 1;
        private int l1Maximum = 255;
        private int l2Minimum = 1;
        private int l2Maximum = 255;
        private int length1 = 1;
        private int length2 = 255;
    }
}
