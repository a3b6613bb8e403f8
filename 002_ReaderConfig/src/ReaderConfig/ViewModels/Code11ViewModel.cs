/*
 * Drives the Code 11 settings page by keeping five reader options in bindable properties: enable,
 * two lengths, check-digit verification level and transmit check digits. Any change made while
 * connected is written to temporary reader memory, and SetPermCommand, enabled by NeedsSaving,
 * commits them. LoadCurrentSettings runs on Shown, connect and disconnect, with the active flag
 * cleared so the values it reads are not echoed back. The verification level is picked from an
 * action sheet whose label index is the stored value. Lengths go through the separate lengths page
 * via the CodeLengths model, keyed by this page's CallerID.
 */
using System;
using System.Windows.Input;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.BarcodeConfiguration;
using System.Linq;
using ReaderConfig.Core.Services;
using Common.ViewModels;
using Common.Models;
using ReaderConfig.Models;
using Common.Services;

namespace ReaderConfig.ViewModels
{
	public class Code11ViewModel : ViewModelBase, ILifeCycle
	{
		/// <summary>
		/// Placeholder held by TestCode at start and after ClearCodeCommand; scans replace it.
		/// </summary>
		private const string tcEmpty = "( Test scans appear here )";
		
		private ReaderChangeNotification readerChangeNotification;
		private INavigationService navigator;
		private DialogService dialogService;
		private ReaderInformation information;
		private CodeLengths codeLengths;

		private bool isConnected;
		/// <summary>
		/// Cleared only during LoadCurrentSettings so setters skip reader writes while loading.
		/// </summary>
		private bool active;

		private Code11Symbology symbology;

		private bool enCode11, enTransmitCode11CheckDigits;
		private int length1, length2, vaCode11CheckDigitVerification;

		private string serialNumber = string.Empty;
		private string testCode = Code11ViewModel.tcEmpty;
		
		/// <summary>Clear Code command</summary>
		public ICommand ClearCodeCommand { get; private set;}
		
		/// <summary>Set Permanent command</summary>
		public ICommand SetPermCommand { get; private set;}
		
		/// <summary>Get Lengths command</summary>
		public ICommand GetLengthsCommand { get; private set;}
		
		/// <summary>Code 11 check digits command</summary>
		public ICommand Code11CheckDigitCommand { get; private set;}

        /// <summary>
        /// A label's index is the verification value: 0 is Disable, 1 one check digit, 2 two check
        /// digits. The same array feeds the action sheet and StCode11CheckDigitVerification.
        /// </summary>
        private static string[] OptionsCheck = new string[] { "Disable", "One Check Digit", "Two Check Digits" };
              
		/// <summary>
		/// Initializes a new instance of the <see cref="Code11ViewModel"/> class.
		/// </summary>
		public Code11ViewModel(IMonitorBarcode barcode,
			INavigationService navigator, IDialogService dialogService, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
		{
			this.navigator = navigator;
			// Held as the concrete DialogService; the check-digit command awaits its
			// ShowActionSheet.
			this.dialogService = (DialogService)dialogService;
			this.information = information;
			this.codeLengths = codeLengths;
			
			barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

			ClearCodeCommand = new RelayCommand(() => {TestCode = Code11ViewModel.tcEmpty;});

			// Commits every temporary change, then re-queries NeedsSaving so the button disables
			// when nothing is pending.
			SetPermCommand = new RelayCommand(() =>
												  {
													  symbology.MakePermanent();
													  (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
												  }
			                                  , NeedsSaving);
            
            // Asynchronous command: the value only changes after the user picks an option from the
            // sheet.
            Code11CheckDigitCommand = new RelayCommand(async () =>
            {
				// Without a reader the sheet is not shown and the setting stays as loaded.
				if (!IsConnected)
					return;

				var result = await this.dialogService.ShowActionSheet("Code 11 Check Digit Verification", "Cancel", null, OptionsCheck);
				// The chosen label is mapped back to its index. Any result not in OptionsCheck,
				// such as the Cancel label, gives -1 and leaves the setting unchanged; picking
				// "Two Check Digits" sets 2.
				int index = Array.IndexOf<string>(OptionsCheck, result); if (index != -1) VaCode11CheckDigitVerification = index;
            });

            GetLengthsCommand = new RelayCommand(GetLengths);

			// Results from the lengths page arrive here and are filtered by CallerID in the
			// handler.
			this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;
			
			// Passes the connect and disconnect handlers below, so the page follows the reader's
			// connection.
			readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);
			
			symbology = allSymbologies.Symb_Code11;
		}
		
		/// <summary>Navigation key for page</summary>
		public static string NavigationKey => "Code11Page";

		/// <summary>Serial Number of Inventory Reader if connected</summary>
		public string SerialNumber
		{
			get { return serialNumber; }
			set { Set(ref serialNumber, value); }
		}
		
		/// <summary>Result from Test Trigger command</summary>
		public string TestCode
		{
			get { return testCode; }
			set { Set(ref testCode, value); }
		}
        
		/// <summary>Boolean representation for Is Connected state</summary>
		public bool IsConnected
		{
			get { return isConnected;}
			set {Set(ref isConnected, value);}
		}
		
		/// <summary>
		/// Load current setting for selected hardware platform
		/// </summary>
		public void Shown()
		{
			SerialNumber = information.SerialNumber;
			// Connection state is taken before loading because LoadCurrentSettings branches on
			// IsConnected.
			IsConnected = information.IsConnected;
			LoadCurrentSettings();
		}

		/// <summary>
		/// Clean up resources for specific hardware
		/// </summary>
		public void Hidden()
		{
		}
	
		/// <summary>
		/// Reader connected
		/// </summary>
		void ReaderConnected(VersionInformationCommand version)
		{
			SerialNumber = version.SerialNumber;
			IsConnected = true;
			LoadCurrentSettings();
		}
		
		/// <summary>
		/// Reader disconnecting
		/// </summary>
		void ReaderDisconnecting()
		{
			SerialNumber = string.Empty;
			IsConnected = false;
			// Clears the symbology cache, then reloads through the disconnected branch so every
			// control resets.
			symbology.ClearCache();
			LoadCurrentSettings();
		}
		
		/// <summary>
		/// Load current setting for selected hardware platform
		/// </summary>
		void LoadCurrentSettings()
		{
			active = false;
			
			if(IsConnected)
			{
				EnCode11 = symbology.Code11.IsEnabled;
				Length1 = symbology.Code11Lengths.GetLength1;
				Length2 = symbology.Code11Lengths.GetLength2;
				// Stored as an integer; StCode11CheckDigitVerification turns it back into its
				// label.
				VaCode11CheckDigitVerification = symbology.Code11CheckDigitVerification.GetValue;
				EnTransmitCode11CheckDigits = symbology.TransmitCode11CheckDigits.IsEnabled;
            }
			else
			{
				EnCode11 = false;
				Length1 = 0;
				Length2 = 0;
				// 0 shows as "Disable" when disconnected.
				VaCode11CheckDigitVerification = 0;
				EnTransmitCode11CheckDigits = false;
            }
			
			active = true;
		}
		
		/// <summary>
		/// Determines whether any setting needs saving
		/// </summary>
        bool NeedsSaving()
        {
        	// Any of the four settings with an uncommitted temporary change enables
        	// SetPermCommand.
        	if(symbology.Code11.SaveRequired) return true;
        	if(symbology.Code11Lengths.SaveRequired) return true;
        	if(symbology.Code11CheckDigitVerification.SaveRequired) return true;
        	if(symbology.TransmitCode11CheckDigits.SaveRequired) return true;
        	
        	return false;
        }
        
		/// <summary>Enable / Disable Code Code 11</summary>
		public bool EnCode11
		{
			get {return enCode11;}
			set 
			{	if(value == enCode11)return; 
				// Reached only when the value really changes, because of the early return above.
				Set(ref enCode11, value); 
				if (IsConnected && active) 
				{
					// Temporary memory only; SetPermCommand, re-queried next, commits it.
					if (value) symbology.Code11.Enable(ReaderMemory.Temporary);
					else symbology.Code11.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

        /// <summary>
        /// Fills the CodeLengths model with this page's key, the symbology's minimum and maximum
        /// and the current pair, then navigates to the lengths page.
        /// </summary>
        void GetLengths()
        {
        	codeLengths.Title = "Set Lengths for Code 11";
        	codeLengths.CallerID = NavigationKey;
        	
        	codeLengths.Mimimum = symbology.Code11Lengths.GetMinimumLength;
        	codeLengths.Maximum = symbology.Code11Lengths.GetMaximumLength;
        	codeLengths.Length1 = Length1;
        	codeLengths.Length2 = Length2;
        	
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);  
        }
        
        void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
        	// Only a request made by this page's GetLengths is applied.
        	if(codeLengths.CallerID == Code11ViewModel.NavigationKey)
        	{
				// Two assignments, two SetLengths calls: the first carries the new Length1 with
				// the old Length2, the second the final pair.
				Length1 = codeLengths.Length1;
				Length2 = codeLengths.Length2;
        	}
        }
		        	
		/// <summary>Current Length 1</summary>
		public int Length1
		{
			get {return length1;}
			set 
			{	Set(ref length1, value); 
				// Keeps the LengthType text in step with the pair.
				RaisePropertyChanged("LengthType");
				// No early return, so an unchanged length is still resent when connected and
				// active.
				if (IsConnected && active) 
				{
					symbology.Code11Lengths.SetLengths(length1, length2, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>Current Length 2</summary>
		public int Length2
		{
			get {return length2;}
			set 
			{	Set(ref length2, value); 
				RaisePropertyChanged("LengthType");
				if (IsConnected && active) 
				{
					symbology.Code11Lengths.SetLengths(length1, length2, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string LengthType
		{
			// Computed from both lengths each time it is read; no backing field.
			get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
		}

		/// <summary>Code 11 check digit verification property</summary>
		public int VaCode11CheckDigitVerification
		{
			get {return vaCode11CheckDigitVerification;}
			set 
			{	Set(ref vaCode11CheckDigitVerification, value); 
				// The label depends on this value, so it is refreshed together with it.
				RaisePropertyChanged("StCode11CheckDigitVerification");
				// No equality check here, so choosing the current option again still sends
				// SetValue.
				if (IsConnected && active) 
				{
					symbology.Code11CheckDigitVerification.SetValue(value, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string StCode11CheckDigitVerification
		{
			// Indexes OptionsCheck by the value, so it relies on the value staying in 0 to 2.
			get { return OptionsCheck[vaCode11CheckDigitVerification]; }
		}

		/// <summary>Enable / Disable transmitting Code 11 check digits</summary>
		public bool EnTransmitCode11CheckDigits
		{
			get {return enTransmitCode11CheckDigits;}
			set 
			{	if(value == enTransmitCode11CheckDigits)return; 
				Set(ref enTransmitCode11CheckDigits, value); 
				if (IsConnected && active) 
				{
					// Temporary write, followed by a re-query of SetPermCommand.
					if (value) symbology.TransmitCode11CheckDigits.Enable(ReaderMemory.Temporary);
					else symbology.TransmitCode11CheckDigits.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}
	}
}
