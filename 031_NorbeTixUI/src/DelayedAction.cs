/*
 * Debounces work on the UI dispatcher. With a positive delay, each Execute replaces the pending
 * action and restarts one shared DispatcherTimer, so only the last action runs, once, after the
 * delay passes with no further calls. With a zero delay the action runs at once on the calling
 * thread.
 */
using System;
using System.Windows.Threading;

namespace NorbeTix.UI
{
    public class DelayedAction
    {
        private DispatcherTimer delayedActionTrigger;
        private TimeSpan delay;
        private Action pendingAction;

        public DelayedAction() : this(TimeSpan.Zero)
        {
        }

        public DelayedAction(int delay) : this(TimeSpan.FromMilliseconds(Math.Max(0, delay)))
        {
        }

        public DelayedAction(TimeSpan delay)
        {
            this.delay = delay.Seconds < 0 ? TimeSpan.Zero : delay;
        }

        public void Execute(Action action)
        {
            if (delay > TimeSpan.Zero)
            {
                // Example with a 300 ms delay: Execute(a) at 0 and Execute(b) at 100 ms runs only
                // b, at about 400 ms.
                pendingAction = action;
                if (delayedActionTrigger == null)
                {
                    delayedActionTrigger = new DispatcherTimer();
                    delayedActionTrigger.Interval = delay;
                    delayedActionTrigger.Tick += (sender, e) =>
                                                     {
                                                         // Stopping the timer first makes it fire only once
                                                         // per Execute.
                                                         if (delayedActionTrigger.IsEnabled) delayedActionTrigger.Stop();

                                                         pendingAction();
                                                     };
                }

                if (delayedActionTrigger.IsEnabled) delayedActionTrigger.Stop();
                delayedActionTrigger.Start();
            }
            else
            {
                action();
            }
        }

        public void Stop()
        {
            if (delayedActionTrigger != null && delayedActionTrigger.IsEnabled)
            {
                delayedActionTrigger.Stop();
            }
        }
    }
}
