/*
 * Runs a callback on the Xamarin.Forms timer at each interval until the callback returns false.
 */
using System;
using Xamarin.Forms;

namespace Common.Services
{
    public class RecurringTimerService : IRecurringTimerService
    {
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            Device.StartTimer(interval, callback);
        }
    }
}
