/*
 * Declares a way to run an action on the user-interface thread.
 */
using System;

namespace Common.ViewModels
{
    public interface IDispatcher
    {
        void InvokeOnUserInterfaceThread(Action action);
    }
}
