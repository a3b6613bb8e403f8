/*
 * Declares a barcode source that raises scan events and has a flag to enable it.
 */
using System;
using ObleMex.Rfid.AsciiProtocol;

namespace ReaderConfig.Core.Services
{
    public interface IMonitorBarcode
    {
        event EventHandler<BarcodeEventArgs> BarcodeScanned;

        bool IsEnabled { get; set; }
    }
}
