/*
 * Backs the Codabar settings page by mirroring the reader's Codabar options (enable, two lengths,
 * CLSI and NOTIS editing) into bindable properties. Each user change is written to the reader's
 * temporary memory, and Set Permanent commits it. Shown and the connect and disconnect handlers
 * all end in LoadCurrentSettings, which clears the active flag while copying values in, so the
 * setters do not send them straight back. Every setter that talks to the reader then re-queries
 * SetPermCommand, whose CanExecute is NeedsSaving. Lengths are edited on a separate page:
 * GetLengths fills the CodeLengths model and navigates, and its LengthsChanged event brings the
 * result back.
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
	public class CodabarViewModel : ViewModelBase, ILifeCycle
	{
		/// <summary>
		/// Placeholder held by TestCode at start and after ClearCodeCommand; each scanned barcode
		/// replaces it.
		/// </summary>
		private const string tcEmpty = "( Test scans appear here )";
		
		private ReaderChangeNotification readerChangeNotification;
		private INavigationService navigator;
		private ReaderInformation information;
		private CodeLengths codeLengths;

		private bool isConnected;
		/// <summary>
		/// False only while LoadCurrentSettings runs. Every setter checks it, so values just read
		/// from the reader are not written back to it as temporary changes.
		/// </summary>
		private bool active;

		private CodabarSymbology symbology;

		private bool enCodabar, enCLSIEditing, enNOTISEditing;
		private int length1, length2;

		private string serialNumber = string.Empty;
		private string testCode = CodabarViewModel.tcEmpty;
		
		/// <summary>Clear Code command</summary>
		public ICommand ClearCodeCommand { get; private set;}
		
		/// <summary>Set Permanent command</summary>
		public ICommand SetPermCommand { get; private set;}
		
		/// <summary>Get Lengths command</summary>
		public ICommand GetLengthsCommand { get; private set;}

		/// <summary>
		/// Initializes a new instance of the <see cref="CodabarViewModel"/> class.
		/// </summary>
		public CodabarViewModel(IMonitorBarcode barcode,
			INavigationService navigator, ReaderInformation information, CodeLengths codeLengths, AllSymbologies allSymbologies)
		{
			this.navigator = navigator;
			this.information = information;
			this.codeLengths = codeLengths;
			
			// Each scan replaces TestCode; the subscription is not removed anywhere in this class,
			// Hidden included.
			barcode.BarcodeScanned += (sender, e) => TestCode = e.Barcode;

			ClearCodeCommand = new RelayCommand(() => {TestCode = CodabarViewModel.tcEmpty;});

			// Commits the pending temporary changes, then re-queries NeedsSaving so the command
			// disables once nothing is left to save.
			SetPermCommand = new RelayCommand(() =>
												  {
													  symbology.MakePermanent();
													  (SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
												  }
			                                  , NeedsSaving);
            
            GetLengthsCommand = new RelayCommand(GetLengths);

			this.codeLengths.LengthsChanged += CodeLengths_LengthsChanged;
			
			// Hands the two handlers below to the notifier, so IsConnected and the shown settings
			// follow the reader as it connects and disconnects.
			readerChangeNotification = new ReaderChangeNotification(ReaderConnected, ReaderDisconnecting);
			
			// Codabar part of the shared symbology set; every read, temporary write, MakePermanent
			// and ClearCache in this class goes through it.
			symbology = allSymbologies.Symb_Codabar;
		}
		
		/// <summary>Navigation key for page</summary>
		public static string NavigationKey => "CodabarPage";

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
			// Connection state is refreshed before the reload because LoadCurrentSettings branches
			// on IsConnected.
			SerialNumber = information.SerialNumber;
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
			// Cache is cleared before the reload, which, with IsConnected now false, takes the
			// disconnected branch and resets every control.
			symbology.ClearCache();
			LoadCurrentSettings();
		}
		
		/// <summary>
		/// Load current setting for selected hardware platform
		/// </summary>
		void LoadCurrentSettings()
		{
			active = false;
			
			// When disconnected the page shows every option off and both lengths as 0, and nothing
			// is sent because IsConnected is false.
			if(IsConnected)
			{
				EnCodabar = symbology.Codabar.IsEnabled;
				Length1 = symbology.CodabarLengths.GetLength1;
				Length2 = symbology.CodabarLengths.GetLength2;
				EnCLSIEditing = symbology.CLSIEditing.IsEnabled;
				EnNOTISEditing = symbology.NOTISEditing.IsEnabled;
			}
			else
			{
				EnCodabar = false;
				Length1 = 0;
				Length2 = 0;
				EnCLSIEditing = false;
				EnNOTISEditing = false;
			}
			
			active = true;
		}
		
		/// <summary>
		/// Determines whether any setting needs saving
		/// </summary>
        bool NeedsSaving()
        {
        	// True if any of the four settings reports a temporary change not yet made permanent;
        	// this is SetPermCommand's CanExecute.
        	if(symbology.Codabar.SaveRequired) return true;
        	if(symbology.CodabarLengths.SaveRequired) return true;
        	if(symbology.CLSIEditing.SaveRequired) return true;
        	if(symbology.NOTISEditing.SaveRequired) return true;
        	
        	return false;
        }
        
		/// <summary>Enable / Disable Code Codabar</summary>
		public bool EnCodabar
		{
			get {return enCodabar;}
			set 
			{	if(value == enCodabar)return; 
				// The early return above means setting the same value again neither raises
				// PropertyChanged nor sends anything to the reader.
				Set(ref enCodabar, value); 
				if (IsConnected && active) 
				{
					// Writes to temporary reader memory only; making it permanent is left to
					// SetPermCommand, which is re-queried next.
					if (value) symbology.Codabar.Enable(ReaderMemory.Temporary);
					else symbology.Codabar.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

        /// <summary>
        /// Loads the CodeLengths model with a title, this page's key as CallerID, the symbology's
        /// allowed minimum and maximum and the current lengths, then opens the lengths page; its
        /// answer returns through CodeLengths_LengthsChanged.
        /// </summary>
        void GetLengths()
        {
        	codeLengths.Title = "Set Lengths for Codabar";
        	codeLengths.CallerID = NavigationKey;
        	
        	codeLengths.Mimimum = symbology.CodabarLengths.GetMinimumLength;
        	codeLengths.Maximum = symbology.CodabarLengths.GetMaximumLength;
        	codeLengths.Length1 = Length1;
        	codeLengths.Length2 = Length2;
        	
            navigator.NavigateTo(GetLengthsViewModel.NavigationKey);  
        }
        
        void CodeLengths_LengthsChanged(object sender, EventArgs e)
        {
        	// GetLengths stamps CallerID with this page's key, so LengthsChanged raised for
        	// another page's request is ignored here.
        	if(codeLengths.CallerID == CodabarViewModel.NavigationKey)
        	{
				// Each assignment sends its own SetLengths when connected. Length1 goes out paired
				// with the old Length2, then Length2 sends the final pair: going from 4/10 to 6/12
				// sends 6/10, then 6/12.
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
				// LengthType is derived from both lengths, so it is refreshed on every change of
				// either.
				RaisePropertyChanged("LengthType");
				// Unlike the Boolean setters there is no early return, so assigning an unchanged
				// length still resends the pair when connected and active.
				if (IsConnected && active) 
				{
					symbology.CodabarLengths.SetLengths(length1, length2, ReaderMemory.Temporary);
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
					symbology.CodabarLengths.SetLengths(length1, length2, ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		public string LengthType
		{
			// No backing field; the text is rebuilt from the current pair each time the Length1 or
			// Length2 setter announces a change.
			get { return CodeLengths.CodeLengthDescription(Length1, Length2); }
		}

		/// <summary>Enable / Disable CLSI Editing</summary>
		public bool EnCLSIEditing
		{
			get {return enCLSIEditing;}
			set 
			{	if(value == enCLSIEditing)return; 
				Set(ref enCLSIEditing, value); 
				if (IsConnected && active) 
				{
					if (value) symbology.CLSIEditing.Enable(ReaderMemory.Temporary);
					else symbology.CLSIEditing.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}

		/// <summary>Enable / Disable NOTIS Editing</summary>
		public bool EnNOTISEditing
		{
			get {return enNOTISEditing;}
			set 
			{	if(value == enNOTISEditing)return; 
				Set(ref enNOTISEditing, value); 
				if (IsConnected && active) 
				{
					if (value) symbology.NOTISEditing.Enable(ReaderMemory.Temporary);
					else symbology.NOTISEditing.Disable(ReaderMemory.Temporary);
					(SetPermCommand as RelayCommand).RaiseCanExecuteChanged();
				}
			}
		}
	}
}
