/*
 * Broadcasts reader connect, disconnect and reconnect events through the default MVVM Light
 * messenger and turns them into callbacks on each listening instance. The static methods send the
 * messages. Each instance registers for both message types in its constructor and stays registered
 * until Dispose. A version message with content means a reader is connected and runs
 * configureReader with it; null content means the reader is disconnecting and runs
 * beforeDisconnect. Reconnect messages carry the reader and go to the optional reconnectingReader
 * callback.
 */
using GalaSoft.MvvmLight.Messaging;
using System;
using ObleMex.Rfid.AsciiProtocol;
using ObleMex.Rfid.AsciiProtocol.Commands;
using ObleMex.Rfid.AsciiProtocol.Extensions;

namespace Common.Services
{
    public class ReaderChangeNotification : IDisposable
    {
        public ReaderChangeNotification(
            Action<VersionInformationCommand> configureReader,
            Action beforeDisconnect,
            Action<INamedReader> reconnectingReader = null)
        {
            this.configureReader = configureReader;
            this.beforeDisconnect = beforeDisconnect;
            this.reconnectingReader = reconnectingReader;

            // Both registrations use this instance as the recipient, so the single
            // Unregister(this) in Dispose removes them together.
            Messenger.Default.Register<GenericMessage<VersionInformationCommand>>(this, MessageReceived);
            Messenger.Default.Register<GenericMessage<INamedReader>>(this, ReconnectMessageReceived);
        }

        /// <summary>
        /// This is null until the first connect or disconnect message reaches this instance, then
        /// true or false.
        /// </summary>
        public bool? IsConnected { get { return isConnected; } private set { isConnected = value; } }

        public static void ReaderConnected(VersionInformationCommand version)
        {
            // Null content is reserved as the disconnect signal, so a null version is rejected
            // here rather than sent as a disconnect.
            if (version == null)
                throw new ArgumentNullException("version");

            Messenger.Default.Send(new GenericMessage<VersionInformationCommand>(version));
        }

        public static void ReaderDisconnecting()
        {
            Messenger.Default.Send(new GenericMessage<VersionInformationCommand>(null));
        }

        public static void ReaderReconnecting (INamedReader reader)
        {
            // The reader is passed on as given, so it reaches the callback even when null.
            Messenger.Default.Send(new GenericMessage<INamedReader>(reader));
        }

        #region IDisposeable
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    Messenger.Default.Unregister(this);
                }
                disposed = true;
            }
        }
        #endregion IDisposeable

        private void MessageReceived(GenericMessage<VersionInformationCommand> message)
        {
            if (message.Content != null)
            {
                IsConnected = true;
                configureReader(message.Content);
            }
            else
            {
                IsConnected = false;
                beforeDisconnect();
            }
        }

        private void ReconnectMessageReceived(GenericMessage<INamedReader> message)
        {
            // Reconnect messages are ignored by instances built without this optional callback.
            if (reconnectingReader != null)
            {
                reconnectingReader(message.Content);
            }
        }

        private bool disposed = false;
        private bool? isConnected = null;

        private Action<VersionInformationCommand> configureReader;
        private Action beforeDisconnect;
        private Action<INamedReader> reconnectingReader;
    }
}
