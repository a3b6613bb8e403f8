/*
 * Drives a page that lists available readers and connects to or disconnects from the one the user
 * picks. It keeps ErrorMessage, InformationalMessage, IsBusy and IsRefreshing in step for the
 * view. The constructor starts a five-second timer whose callback refreshes the list only while
 * the page is shown and no refresh is running; Shown and Hidden toggle that visibility flag. A tap
 * goes through ExecuteItemSelected, which chooses connect, disconnect or switch from the manager's
 * ConnectedReader and may ask the user first. The list is reconciled by DisplayName rather than
 * rebuilt, so existing entries keep their objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Views;
using ObleMex.Rfid.AsciiProtocol.Extensions;

using Xamarin.Forms;
using Common.Services;


namespace Common.ViewModels
{
    public class ConnectViewModel : ViewModelBase, ILifeCycle
    {
        #region "Constructors"
        public ConnectViewModel(INavigationService navigator, IDialogService dialogService, 
            IReaderConnectionManager readerConnectionManager, IRecurringTimerService timerService)
        {
            this.navigator = navigator;
            this.dialogService = dialogService;
            this.readerConnectionManager = readerConnectionManager;
            this.timerService = timerService;

            Readers = new ObservableCollection<INamedReader>();

            AddNewCommand = new RelayCommand(() => ExecuteAddNew());

            ItemSelectedCommand = new RelayCommand(() => ExecuteItemSelected());

            ErrorMessage = null;

            // IsReaderListVisible and IsAddReaderMessageVisible are computed from Readers.Count
            // and have no setter. Every add or remove must therefore raise their notifications
            // here, or the view would not swap between the list and the empty-list message.
            Readers.CollectionChanged += (sender, e) =>
            {
                RaisePropertyChanged(nameof(IsAddReaderMessageVisible));
                RaisePropertyChanged(nameof(IsReaderListVisible));
            };

            // The timer starts at construction, not in Shown. PeriodicRefresh checks visibility
            // itself, so ticks while the page is hidden do nothing.
            timerService.StartTimer(TimeSpan.FromSeconds(5), PeriodicRefresh);

        }

        private bool PeriodicRefresh()
        {
            // ExecuteRefreshList sets IsRefreshing before its first await. A tick that lands while
            // an earlier refresh is still waiting on the manager is therefore skipped, rather than
            // starting a second reconciliation of the same collection.
            if (isVisible && !IsRefreshing)
            {
                ExecuteRefreshList();
            }

            return true;
        }

        #endregion

        public static string NavigationKey
        {
            get
            {
                return "ConnectPage";
            }
        }

        public ObservableCollection<INamedReader> Readers { get; private set; }

        public INamedReader SelectedReader
        {
            get
            {
                return selectedReader;
            }
            set
            {

                Set<INamedReader>(ref selectedReader, value);
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                Set<String>(ref errorMessage, value);
            }
        }

        public String InformationalMessage
        {
            get
            {
                return informationalMessage;
            }
            set
            {
                Set<String>(ref informationalMessage, value);
            }
        }

        public bool IsBusy
        {
            get
            {
                return busy;
            }
            set
            {
                Set<bool>(ref busy, value);
            }
        }

        public bool IsRefreshing
        {
            get
            {
                return isRefreshing;
            }
            set
            {
                Set<bool>(ref isRefreshing, value);
            }
        }

        public bool IsVisible
        {
            get
            {
                return isVisible;
            }
            set
            {
                Set<bool>(ref isVisible, value);
            }
        }

        public bool IsReaderListVisible
        {
            get
            {
                return this.Readers.Count > 0;
            }
        }

        public bool IsAddReaderMessageVisible
        {
            get
            {
                return this.Readers.Count == 0;
            }
        }

        public ICommand AddNewCommand { get; private set; }

        public ICommand ItemSelectedCommand { get; private set; }

        #region ILifeCycle interface implementation

        public async void Shown()
        {
            ErrorMessage = null;
            InformationalMessage = null;

            IsBusy = false;

            IsVisible = true;

            // Awaited so that Readers is current before the connected reader is looked up in it.
            await ExecuteRefreshList();

            if (readerConnectionManager.ConnectedReader != null)
            {
                try
                {
                    // Single throws when no listed reader, or more than one, has the connected
                    // reader's DisplayName. For example, if the connected reader is missing from
                    // the freshly loaded list, the catch shows the message and leaves nothing
                    // selected.
                    SelectedReader = Readers.Where(x => x.DisplayName == readerConnectionManager.ConnectedReader.DisplayName).Single();
                }
                catch (Exception e)
                {
                    ErrorMessage = e.Message;
                    SelectedReader = null;
                }
            }

        }

        public void Hidden()
        {
            // Stops timer refreshes and drops the selection, so a reopened page starts from the
            // connected reader that Shown re-selects rather than from the last tapped item.
            IsVisible = false;

            SelectedReader = null;
        }

        #endregion

        /// <summary>
        /// Command binding for the Add/Edit/Delete command
        /// </summary>
        private void ExecuteAddNew()
        {
            try
            {
                ErrorMessage = null;
                InformationalMessage = null;
                if (readerConnectionManager != null)
                {
                    readerConnectionManager.AddNewReader();
                }
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
            }
        }

        /// <summary>
        /// Command binding for the Connect command
        /// </summary>
        private async void ExecuteConnect()
        {
            try
            {
                IsBusy = true;
                ErrorMessage = null;
                InformationalMessage = "Connecting...";

                await readerConnectionManager.ConnectAsync(SelectedReader);
                // Runs only after ConnectAsync completes without throwing; a thrown exception
                // skips navigation, keeps the page open with the error, and the finally still
                // clears IsBusy.
                navigator.GoBack();
            }
            catch (Exception e)
            {
                ErrorMessage = e.Message;
                InformationalMessage = "Connect failed !";
            }
            finally
            {
                IsBusy = false;
            }
        }

        private async Task ExecuteDisconnect()
        {
            try
            {
                IsBusy = true;
                ErrorMessage = null;
                InformationalMessage = null;

                readerConnectionManager.ConnectionTransport.WriteLine(".sl"); /* send a scan stop command */
                // The order is: stop command, 600 ms pause, Disconnect, 800 ms pause, and only
                // then IsBusy is cleared in finally.
                await Task.Delay(600);

                readerConnectionManager.Disconnect();
                await Task.Delay(800);
            }
            catch (Exception e)
            {
                InformationalMessage = "Disconnect failed";
                ErrorMessage = e.Message;
            }
            finally
            {
                IsBusy = false;
            }

        }

        /// <summary>
        /// With nothing connected, it connects to the selection. Tapping the connected reader asks
        /// whether to disconnect. Tapping another reader warns that the current one will be dropped
        /// and connects only on Continue. ExecuteConnect is async void, so it is started here and
        /// not awaited.
        /// </summary>
        private async void ExecuteItemSelected()
        {
            if (readerConnectionManager.ConnectedReader == null)
            {
                ExecuteConnect();
            }
            else if (readerConnectionManager.ConnectedReader.DisplayName == SelectedReader.DisplayName)
            {
                if (await dialogService.ShowMessage("Would you like to disconnect ?", SelectedReader.DisplayName, "Yes", "No", null))
                {
                    await ExecuteDisconnect();
                    // Clears the highlight only after the user chose Yes and the disconnect has
                    // finished.
                    SelectedReader = null;
                }
            }
            else
            {
                if (await dialogService.ShowMessage("WARNING: " + readerConnectionManager.ConnectedReader.DisplayName +
                    " will be disconnected if you continue.", SelectedReader.DisplayName, "Continue", "Cancel", null))
                {
                    ExecuteConnect();
                }
                else
                {
                    // On Cancel the selection reverts to the connected reader, so the highlight
                    // matches the live connection.
                    SelectedReader = readerConnectionManager.ConnectedReader;
                }
            }
        }

        private async Task ExecuteRefreshList()
        {
            try
            {
                IsRefreshing = true;

                var loadedReaders = await readerConnectionManager.ListAvailableReadersAsync();

                var available = loadedReaders.ToList();

                // Entries are matched by DisplayName: the listed items still available, and the
                // available items already listed.
                var stillAvailable = Readers.Join(available, x => x.DisplayName, y => y.DisplayName, (x, y) => x).ToList();
                var alreadyListed = Readers.Join(available, x => x.DisplayName, y => y.DisplayName, (x, y) => y).ToList();

                // Example: listed {A, B} and loaded {B, C} give stillAvailable = the listed B and
                // alreadyListed = the loaded B, so A is removed, C is added and the old B object
                // stays. Except compares objects, not names, which is why each Join keeps the
                // instance from the side it is later subtracted from. ToList snapshots each result
                // before Readers is modified.
                foreach (var reader in Readers.Except(stillAvailable).ToList())
                {
                    Readers.Remove(reader);
                };

                foreach (var reader in available.Except(alreadyListed).ToList())
                {
                    Readers.Add(reader);
                };
            }
            catch (Exception e)
            {
                // A failure keeps whatever removals or additions were already made and shows the
                // message. IsRefreshing is cleared in finally so later ticks can run again.
                ErrorMessage = e.Message;
            }
            finally
            {
                IsRefreshing = false;
            }
        }
        #region "Data members"
        private INavigationService navigator;
        private IDialogService dialogService;
        private IRecurringTimerService timerService;

        private IReaderConnectionManager readerConnectionManager;
        private INamedReader selectedReader;
        private string errorMessage;
        private String informationalMessage;
        private bool busy;
        private bool isRefreshing;


        /// <summary>
        /// Read directly by PeriodicRefresh to gate timer ticks; written through IsVisible in Shown
        /// and Hidden.
        /// </summary>
        private bool isVisible; 
        #endregion
    }
}
