/*
 * Backs an about page. The constructor loads the page text from a resource embedded in the
 * assembly, and two commands ask Xamarin.Forms to open a fixed web address and a mail link with a
 * preset subject. The reader-change hooks and the lifecycle methods are empty, so after
 * construction only a later assignment to AboutInfo changes what the page shows.
 */
using Common.Models;
using Common.Services;
using Common.ViewModels;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;

using System;
using System.Reflection;

using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;

using Xamarin.Forms;


namespace ReaderConfig.ViewModels
{
    public class AboutViewModel : ViewModelBase, ILifeCycle
    {
        public AboutViewModel(Common.ViewModels.IDispatcher dispatcher)
        {
            this.dispatcher = dispatcher;
            WWWCommand = new RelayCommand(GotoWWW);
            EmailCommand = new RelayCommand(GotoEmail);

            readerChangeNotification = new ReaderChangeNotification(
                ReaderConnected,
                () => { });

            try
            {
                aboutInfo = "";
                var typeInfo = typeof(AboutViewModel).GetTypeInfo();
                // If no resource has this name, GetManifestResourceStream returns null and the
                // StreamReader constructor throws. The catch below then puts a fixed failure
                // message in place of the text.
                System.IO.Stream stream = typeInfo.Assembly.GetManifestResourceStream("ReaderConfig.Core.About.txt");

                using (System.IO.StreamReader reader = new System.IO.StreamReader(stream))
                {
                    aboutInfo = reader.ReadToEnd();
                }
            }
            catch (Exception)
            {
                aboutInfo = "About text load failed";
            }
        }

        readonly ReaderChangeNotification readerChangeNotification;

        public System.Windows.Input.ICommand WWWCommand { get; private set; }

        public System.Windows.Input.ICommand EmailCommand { get; private set; }

        string aboutInfo;
        /// <summary>
        /// Set raises PropertyChanged only when the value differs, so a bound page refreshes only
        /// if the text is replaced with something new.
        /// </summary>
        public string AboutInfo
        {
            get { return aboutInfo; }
            set { Set(ref aboutInfo, value); }
        }

        readonly Common.ViewModels.IDispatcher dispatcher;

        public void Hidden()
        {
        }

        public void Shown()
        {
        }

        void ReaderConnected(VersionInformationCommand version)
        {
        }

        void GotoWWW()
        {
            Device.OpenUri(new Uri("https://www.rfidvendor.example"));
        }

        void GotoEmail()
        {
            Device.OpenUri(new Uri("mailto:enquiries@rfidvendor.example?subject=RFID Explorer"));
        }
    }
}
