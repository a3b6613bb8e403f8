/*
 * Declares a service that starts a timer which calls a bool-returning callback at a given
 * interval.
 */
using System;
namespace Common.Services
{
    public interface IRecurringTimerService
    {
        void StartTimer(TimeSpan interval, Func<bool> callback);
    }
}
