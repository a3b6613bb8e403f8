/*
 * Runs the Code 128 settings page, including its GS1 and ISBT options, and keeps eight reader
 * settings in bindable properties. Changes made while connected go to temporary reader memory
 * until SetPermCommand, enabled by NeedsSaving, makes them permanent. LoadCurrentSettings runs on
 * Shown, connect and disconnect, with the active flag cleared so loaded values are not echoed back
 * to the reader. Two action sheets pick ISBT concatenation mode and redundancy. The mode stores
 * the label index directly, while redundancy stores the index plus 2, which the display property
 * reverses. Lengths are edited on the shared lengths page through the CodeLengths model, matched
 * by CallerID.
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
	public class Code128ViewModel : ViewModelBase, ILifeCycle
	{
		/// <summary>
		/// Placeholder held by TestCode at start and after ClearCodeCommand.
		/// </summary>
		private const string tcEmpty = "( Test scans appear here )";
		
		private ReaderChangeNotification readerChangeNotification;
		private INavigationService navigator;
		private DialogService dialogService;
		private ReaderInformation information;
		private CodeLengths codeLengths;

		private bool isConnected;
		/// <summary>
		/// Cleared while LoadCurrentSettings copies values in so setters skip reader writes.
		/// </summary>
		private bool active;

		private Code128Symbology symbology;

		private bool enCode128, isGS1, enISBT, enCheckISBT;
		private int length1, length2, vaISBTConcat;
		/// <summary>
		/// Starts at 10, not 0, because StISBTConcatRedundancy subtracts 2 to index
		/// OptionsRedundancy; 10 shows as "10 attempts".
		/// </summary>
		private int vaISBTConcatRedundancy = 10;

		private string serialNumber = string.Empty;
		private string testCode = Code128ViewModel.tcEmpty;
		
		/// <summary>Clear Code command</summary>
		public ICommand ClearCodeCommand { get; private set;}
		
		/// <summary>Set Permanent command</summary>
		public ICommand SetPermCommand { get; private set;}
		
		/// <summary>Get Lengths command</summary>
		public ICommand GetLengthsCommand { get; private set;}
		
		/// <summary>ISBT Concatenation command</summary>
		public ICommand ISBTConcatCommand { get; private set;}
		
		/// <summary>ISBTConcatRedund command</summary>
		public ICommand ISBTConcatRedundCommand { get; private set;}

        /// <summary>
        /// A label's index is the concatenation value: 0 disable, 1 enable, 2 autodiscriminate.
        /// </summary>
        private static string[] OptionsConcat = new string[] { "Disable ISBT Concatenation", "Enable ISBT Concatenation", "Autodiscriminate ISBT Concatenation" };
        /// <summary>
        /// Index i means i + 2 attempts, so the 19 labels cover 2 to 20.
        /// </summary>
        private static string[] OptionsRedundancy = new string[] {"2 attempts", "3 attempts", "4 attempts", "5 attempts", "6 attempts", "7 attempts", "8 attempts",
        	"9 attempts", "10 attempts", "11 attempts", "12 attempts", "13 attempts", "14 attempts", "15 attempts", "16 attempts", "17 attempts", "18 attempts",
        	"19 attempts", "20 attempts"};
        	
		/// <summary>
		/// Initializes a new instance of the <see cref="Code128ViewModel"/> class.
		/// </summary>
		public Code128ViewModel(IMonitorBarcode barcode,
			INavigationService navigator, IDialogService dialogService, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
		{
			this.navigator = navigator;
			// Held as the concrete DialogService, whose ShowActionSheet both option commands
			// await.
			this.dialogService = (DialogService)dialogService;
			this.information = information;
			this.codeLengths = codeLengths;
			
			barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

			ClearCodeCommand = new RelayCommand(() => {TestCode = Code128ViewModel.tcEmpty;});

			// Commits all temporary changes, then re-queries NeedsSaving to disable the button
			// once nothing is pending.
			SetPermCommand = new RelayCommand(() =>
												  {
													  symbology.MakePermanent();
													  (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
												  }
			                                  , NeedsSaving);
            
            ISBTConcatCommand = new RelayCommand(async () =>
            {
				// Without a reader the sheet is not shown.
				if (!IsConnected)
					return;
			
				var result = await this.dialogService.ShowActionSheet("ISBT Concatenation", "Cancel", null, OptionsConcat);
				// A result not in OptionsConcat, such as the Cancel label, gives -1 and keeps the
				// current mode.
				int index = Array.IndexOf<string>(OptionsConcat, result); if (index != -1) VaISBTConcat = index;
            });

            ISBTConcatRedundCommand = new RelayCommand(async () =>
            {
				if (!IsConnected)
					return;

				var result = await this.dialogService.ShowActionSheet("ISBT Concatenation Redundancy", "Cancel", null, OptionsRedundancy);
				// Converts the label's index back to an attempt count: "10 attempts" is index 8,
				// so 10 is stored. Results outside the array, Cancel included, change nothing.
				int index = Array.IndexOf<string>(OptionsRedundancy, result); if (index != -1) VaISBTConcatRedundancy = index + 2;
            });

            GetLengthsCommand = new RelayCommand(GetLengths);

			// Lengths chosen on the lengths page arrive here, filtered by CallerID in the handler.
			this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;
			
			// Passes the connect and disconnect handlers below so the page follows the reader's
			// connection.
			readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);
			
			// Code 128 part of the shared symbology set; all reads, writes, MakePermanent and
			// ClearCache go through it.
			symbology = allSymbologies.Symb_Code128;
		}
		
		/// <summary>Navigation key for page</summary>
		public static string NavigationKey => "Code128Page";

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
			// Set before loading because LoadCurrentSettings branches on IsConnected.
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
			// Clears cached values, then reloads through the disconnected branch so every control
			// resets.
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
				EnCode128 = symbology.Code128.IsEnabled;
				Length1 = symbology.Code128Lengths.GetLength1;
				Length2 = symbology.Code128Lengths.GetLength2;
				EnGS1 = symbology.GS1.IsEnabled;
				EnISBT = symbology.ISBT.IsEnabled;
				// Integer mode; StISBTConcat turns it back into a label.
				VaISBTConcat = symbology.ISBTConcatenation.GetValue;
				EnCheckISBT = symbology.CheckISBTTable.IsEnabled;
				// Stored as an attempt count, 2 to 20, not as a label index.
				VaISBTConcatRedundancy = symbology.ISBTConcatenationRedundancy.GetValue;
            }
			else
			{
				EnCode128 = false;
				Length1 = 0;
				Length2 = 0;
				EnGS1 = false;
				EnISBT = false;
				VaISBTConcat = 0;
				EnCheckISBT = false;
				// 10 rather than 0 keeps the redundancy label lookup at index 8 when disconnected.
				VaISBTConcatRedundancy = 10;
            }
			
			active = true;
		}
		
		/// <summary>
		/// Determines whether any setting needs saving
		/// </summary>
        bool NeedsSaving()
        {
        	// Any of the seven settings with an uncommitted temporary change enables
        	// SetPermCommand.
        	if(symbology.Code128.SaveRequired) return true;
        	if(symbology.Code128Lengths.SaveRequired) return true;
        	if(symbology.GS1.SaveRequired) return true;
        	if(symbology.ISBT.SaveRequired) return true;
        	if(symbology.ISBTConcatenation.SaveRequired) return true;
        	if(symbology.CheckISBTTable.SaveRequired) return true;
        	if(symbology.ISBTConcatenationRedundancy.SaveRequired) return true;
        	
        	return false;
        }
        
		/// <summary>Enable / Disable Code Code 128</summary>
		public bool EnCode128
		{
			get {return enCode128;}
			set 
			{	if(value == enCode128)return; 
				// Reached only on a real change because of the early return above.
				Set(ref enCode128, value); 
				if (IsConnected && active) 
				{
					// Temporary memory only; SetPermCommand, re-queried next, commits it.
					if (value) symbology.Code128.Enable(ReaderMemory.Temporary);
					else symbology.Code128.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

        /// <summary>
        /// Fills the CodeLengths model with this page's key, the symbology's minimum and maximum
        /// and the current pair, then opens the lengths page.
        /// </summary>
        void GetLengths()
        {
        	codeLengths.Title = "Set Lengths for Code 128";
        	codeLengths.CallerID = NavigationKey;
        	
        	codeLengths.Mimimum = symbology.Code128Lengths.GetMinimumLength;
        	codeLengths.Maximum = symbology.Code128Lengths.GetMaximumLength;
        	codeLengths.Length1 = Length1;
        	codeLengths.Length2 = Length2;
        	
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);  
        }
        
        void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
        	// Ignores lengths results requested by another page.
        	if(codeLengths.CallerID == Code128ViewModel.NavigationKey)
        	{
				// Each assignment sends SetLengths on its own: new Length1 with old Length2 first,
				// then the final pair.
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
				// Keeps the LengthType text current for either length.
				RaisePropertyChanged("LengthType");
				// No early return here, so an unchanged length is still resent when connected and
				// active.
				if (IsConnected && active) 
				{
					symbology.Code128Lengths.SetLengths(length1, length2, ReaderMemory.Temporary);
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
					symbology.Code128Lengths.SetLengths(length1, length2, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string LengthType
		{
			// Rebuilt from both lengths on each read; no backing field.
			get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
		}

		/// <summary>Enable / Disable EAN-128</summary>
		public bool EnGS1
		{
			// EnGS1 is backed by isGS1 and follows the same rules as the other toggles: early
			// return on no change, temporary write, command re-query.
			get {return isGS1;}
			set 
			{	if(value == isGS1)return; 
				Set(ref isGS1, value); 
				if (IsConnected && active) 
				{
					if (value) symbology.GS1.Enable(ReaderMemory.Temporary);
					else symbology.GS1.Disable(ReaderMemory.Temporary);
        			(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}
		
		/// <summary>Enable / Disable ISBT</summary>
		public bool EnISBT
		{
			get {return enISBT;}
			set 
			{	if(value == enISBT)return; 
				Set(ref enISBT, value); 
				if (IsConnected && active) 
				{
					// Temporary write; committed only through SetPermCommand.
					if (value) symbology.ISBT.Enable(ReaderMemory.Temporary);
					else symbology.ISBT.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>ISBT Concatenation property</summary>
		public int VaISBTConcat
		{
			get {return vaISBTConcat;}
			set 
			{	Set(ref vaISBTConcat, value);
				// The label is derived from this value, so it is refreshed with it.
				RaisePropertyChanged("StISBTConcat");
				if (IsConnected && active) 
				{
					// No equality check, so reselecting the current mode still sends SetValue.
					symbology.ISBTConcatenation.SetValue(value, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string StISBTConcat
		{
			// The value is used directly as the OptionsConcat index, so it relies on the value
			// staying in 0 to 2.
			get { return OptionsConcat[vaISBTConcat]; }
		}


		/// <summary>Enable / Disable CheckISBTTable</summary>
		public bool EnCheckISBT
		{
			get {return enCheckISBT;}
			set 
			{	if(value == enCheckISBT)return; 
				Set(ref enCheckISBT, value); 
				if (IsConnected && active) 
				{
					// Temporary write, followed by a re-query of SetPermCommand.
					if (value) symbology.CheckISBTTable.Enable(ReaderMemory.Temporary);
					else symbology.CheckISBTTable.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>ISBT Concatenation Redundancy property</summary>
		public int VaISBTConcatRedundancy
		{
			get {return vaISBTConcatRedundancy;}
			set 
			{	Set(ref vaISBTConcatRedundancy, value);
				// Refreshes the attempt label derived from this count.
				RaisePropertyChanged("StISBTConcatRedundancy");
				if (IsConnected && active) 
				{
					// The attempt count itself, not the label index, is what goes to the reader.
					symbology.ISBTConcatenationRedundancy.SetValue(value, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string StISBTConcatRedundancy
		{
			// Reverses the +2 offset: a count of 5 reads OptionsRedundancy[3], "5 attempts".
			get { return OptionsRedundancy[(vaISBTConcatRedundancy - 2)]; }
		}
	}
}
