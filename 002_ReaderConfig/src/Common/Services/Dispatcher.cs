/*
 * Queues an action to run later on the Xamarin.Forms main thread, for view models that take an
 * IDispatcher.
 */
using System;
using Xamarin.Forms;

namespace Common.Services
{
    public class Dispatcher : Common.ViewModels.IDispatcher
    {
        public void InvokeOnUserInterfaceThread(Action action)
        {
            Device.BeginInvokeOnMainThread(action);
        }
    }
}
