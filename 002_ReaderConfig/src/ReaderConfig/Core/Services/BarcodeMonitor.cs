/*
 * Turns barcode lines from the reader's command pipeline into a BarcodeScanned event that
 * listeners can switch off through IsEnabled. Lines arrive through the explicit
 * IAsciiCommandResponder method, which passes them, along with its return value, to an inner
 * BarcodeCommand's responder. That command's BarcodeReceived is forwarded only while IsEnabled is
 * true, which it is from construction.
 */
using System;

using GalaSoft.MvvmLight.Messaging;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;

namespace ReaderConfig.Core.Services
{
    public class BarcodeMonitor : IMonitorBarcode, IAsciiCommandResponder
    {
        private BarcodeCommand barcode;

        public BarcodeMonitor()
        {
            IsEnabled = true;

            barcode = new BarcodeCommand();
            barcode.BarcodeReceived += (sender, e) =>
            {
                if (IsEnabled)
                {
                    OnBarcodeReceived(e);
                }
            };
        }

        public event EventHandler<BarcodeEventArgs> BarcodeScanned;

        public bool IsEnabled { get; set; }

        protected virtual void OnBarcodeReceived(BarcodeEventArgs e)
        {
            var handler = BarcodeScanned;
            if (handler != null)
                handler(this, e);
        }

        bool IAsciiCommandResponder.ProcessReceivedLine(IAsciiResponseLine line, bool moreLinesAvailable)
        {
            return ((IAsciiCommandResponder)barcode.Responder).ProcessReceivedLine(line, moreLinesAvailable);
        }

    }
}
