/*
 * Holds the details of one reader as bindable properties, and every setter goes through Set so
 * bound views are told of each change. Assigning Model looks the code up and sets
 * ModelDescription. The ModelDescription getter adds " (No Imager)" unless the text is empty, is
 * the no-reader text, or HasScanner is true. IsNotConnected is derived from IsConnected, so the
 * IsConnected setter raises both. ClearInformation returns the object to its no-reader state, and
 * the field initialisers give nearly the same state before any reader is read.
 */
using GalaSoft.MvvmLight;
using ObleMex.Rfid.AsciiProtocol;

namespace Common.Models
{
    public class ReaderInformation : ObservableObject
    {
        /// <summary>
        /// ClearInformation writes these placeholders, and the field initialisers use the same
        /// values. The ModelDescription getter compares against EmptyModelDescription so the
        /// placeholder never gets the imager suffix.
        /// </summary>
        public const string EmptyVersion = "0.0.0";
        public const string EmptyModel = "0000";
        public const string EmptyModelDescription = "No Reader";

        public string Model
        {
            get { return model; }
            set
            {
                Set(ref model, value);
                // The lookup runs on every assignment, even when the value is unchanged. A code
                // not listed here, including EmptyModel, gives an empty description, and the
                // getter returns that without the suffix.
                switch (model)
                {
                    case "1128":
                        ModelDescription = "Bluetooth® UHF RFID Reader";
                        break;
                    case "1153":
                        ModelDescription = "Bluetooth® Wearable UHF RFID Reader";
                        break;
                    case "1166":
                        ModelDescription = "Bluetooth® Rugged UHF RFID Reader";
                        break;
                    case "2128":
                    // These two codes share one description.
                    case "IH21":
                        ModelDescription = "Bluetooth® UHF RFID Reader with ePop-Loq®";
                        break;
                    case "2173":
                        ModelDescription = "Bluetooth® Wearable HF/LF RFID Reader";
                        break;
                    case "2166":
                        ModelDescription = "Bluetooth® Rugged UHF RFID Reader with ePop-Loq®";
                        break;
                    default:
                        ModelDescription = "";
                        break;
                }
            }
        }
        /// <summary>
        /// The stored field never holds the suffix, because it is added on each read. For example,
        /// Model "1166" with HasScanner false reads back as that model's text followed by " (No
        /// Imager)". With HasScanner true, it reads back unchanged.
        /// </summary>
        public string ModelDescription { get { return ((modelDescription == "" || modelDescription == EmptyModelDescription || hasScanner) ? modelDescription : modelDescription + " (No Imager)"); } set { Set(ref modelDescription, value); } }
        public string ImageUri { get { return imageUri; } set { Set(ref imageUri, value); } }
        public string SerialNumber { get { return serialNumber; } set { Set(ref serialNumber, value); } }
        public string RadioSerialNumber { get { return radioSerialNumber; } set { Set(ref radioSerialNumber, value); } }
        public string AntennaSerialNumber { get { return antennaSerialNumber; } set { Set(ref antennaSerialNumber, value); } }
        public string Firmware { get { return firmware; } set { Set(ref firmware, value); } }
        public string Bootloader { get { return bootloader; } set { Set(ref bootloader, value); } }

        public int MaximumCarrierPower { get { return maximumCarrierPower; } set { Set(ref maximumCarrierPower, value); } }
        public int MinimumCarrierPower { get { return minimumCarrierPower; } set { Set(ref minimumCarrierPower, value); } }

        public string RadioFirmware { get { return radioFirmware; } set { Set(ref radioFirmware, value); } }
        public string RadioBootloader { get { return radioBootloader; } set { Set(ref radioBootloader, value); } }

        public string BluetoothAddress { get { return bluetoothAddress; } set { Set(ref bluetoothAddress, value); } }
        public string BluetoothVersion { get { return bluetoothVersion; } set { Set(ref bluetoothVersion, value); } }
        public BluetoothMode BluetoothMode{ get { return this.bluetoothMode; } set { Set(ref bluetoothMode, value); } }
        
        public string AsciiProtocol { get { return asciiProtocol; } set { Set(ref asciiProtocol, value); } }
        
        public int Battery { get { return battery; } set { Set(ref battery, value); } }
        
        public System.DateTime Date { get { return date; } set { Set(ref date, value); } }
        public System.DateTime Time { get { return time; } set { Set(ref time, value); } }
        
        public int CarrierPower { get { return carrierPower; } set { Set(ref carrierPower, value); } }
        
        public bool IsConnected
        {
            get { return isConnected; }
            set
            {
                Set(ref isConnected, value);
                // IsNotConnected has no field or setter of its own, so its change notice must be
                // raised here for bindings to it to update.
                RaisePropertyChanged("IsNotConnected");
            }
        }
        public bool IsNotConnected { get { return !isConnected; } }

        public bool IsUsbConnected { get { return this.isUsbConnected; } set { Set(ref isUsbConnected, value); } }
        
        public bool HasScanner { get { return hasScanner; } set { Set(ref hasScanner, value); } }

        /// <summary>
        /// Model is set after the version strings. Setting it to EmptyModel empties
        /// ModelDescription, so "No Reader" is restored after it; ImageUri is left unchanged.
        /// </summary>
        public void ClearInformation()
        {
            // This goes through the setter, so bindings to IsNotConnected update as well.
            IsConnected = false;
            SerialNumber = string.Empty;
            RadioSerialNumber = string.Empty;
            AntennaSerialNumber = string.Empty;
            Bootloader = EmptyVersion;
            Firmware = EmptyVersion;
            RadioBootloader = EmptyVersion;
            RadioFirmware = EmptyVersion;
            AsciiProtocol = EmptyVersion;
            BluetoothAddress = string.Empty;
            BluetoothVersion = string.Empty;
            // This is the enum's default value, the same value the uninitialised field starts
            // with.
            BluetoothMode = default(ObleMex.Rfid.AsciiProtocol.BluetoothMode);
            Model = EmptyModel;
            ModelDescription = EmptyModelDescription;
            MaximumCarrierPower = 0;
            MinimumCarrierPower = 0;
            Battery = 0;
            CarrierPower = 0;
            // MinValue stands for an unknown date or time, as in the field initialisers.
            Date = System.DateTime.MinValue;
            Time = System.DateTime.MinValue;
            HasScanner = false;
            IsUsbConnected = false;
        }

        /// <summary>
        /// These starting values mirror the cleared state, with two differences. asciiProtocol
        /// starts empty, but ClearInformation sets it to EmptyVersion. imageUri starts with a file
        /// name, and clearing never changes it.
        /// </summary>
        private string model = "0000";
        private string modelDescription = "No Reader";
        private string imageUri = "device0000.png";
        private string serialNumber = string.Empty;
        private string radioSerialNumber = string.Empty;
        private string antennaSerialNumber = string.Empty;
        private string firmware = "0.0.0";
        private string bootloader = "0.0.0";
        private string radioFirmware = "0.0.0";
        private string radioBootloader = "0.0.0";
        private string bluetoothAddress = string.Empty;
        private string bluetoothVersion = string.Empty;
        private string asciiProtocol = string.Empty;
        private System.DateTime date = System.DateTime.MinValue;
        private System.DateTime time = System.DateTime.MinValue;
        private int battery = 0;
        private int carrierPower = 0;
        private int minimumCarrierPower = 0;
        private int maximumCarrierPower = 0;
        private bool isConnected = false;
        private BluetoothMode bluetoothMode;
        private bool hasScanner = false;
        private bool isUsbConnected = false;
    }
}
