/*
 * Watches an expiry window on a background thread and shuts the application down once it ends. The
 * constructor starts a BackgroundWorker that wakes hourly, advances the tracked start time and
 * compares it and the current clock against the end time. On expiry, the worker reports 100, and
 * ProgressChanged, raised on the creating thread, shows a message and closes the main window
 * through the dispatcher.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;

namespace Prototype.Util
{
    internal sealed class TimeTracker
    {
        private BackgroundWorker _worker = null;
        private int _count = 0;
        private DateTime _startTime;
        private DateTime _endTime;
        private string _startTimeStr = string.Empty;
        private string _endTimeStr = string.Empty;

        public TimeTracker(DateTime startTime, DateTime endTime)
        {
            this._startTime = startTime;
            this._endTime = endTime;

            // Formats both times using a format string taken from the localized entry "CODE_17".
            this._startTimeStr = startTime.ToString(LocalizationRecords.LocalizationStrings.Get("CODE_17"));
            this._endTimeStr = endTime.ToString(LocalizationRecords.LocalizationStrings.Get("CODE_17"));

            this._worker = new BackgroundWorker();
            this._worker.WorkerReportsProgress = true;
            this._worker.WorkerSupportsCancellation = true;

            this._worker.DoWork += new DoWorkEventHandler(this.DoWork);
            this._worker.ProgressChanged += new ProgressChangedEventHandler(this.ProgressChanged);
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(this.RunWorkerCompleted);

            this._worker.RunWorkerAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            while (true)
            {
                this._count++;

                // The first pass skips the check, so the earliest expiry test happens one hour
                // after construction.
                if (this._count > 1)
                {
                    // Advances the tracked time by one hour and one millisecond for each hour
                    // slept, so expiry follows either this counted time or the real clock,
                    // whichever passes the end first.
                    this._startTime = this._startTime.AddMilliseconds(3600001);

                    if (this._startTime > this._endTime || DateTime.Now > this._endTime)
                    {
                        this._worker.ReportProgress(100);
                        e.Cancel = true;

                        break;
                    }
                }

                //wait for an hour
                Thread.Sleep(3600000);

                // Resets before the next increment could overflow; resetting to 1 keeps later
                // passes above 1, so the check still runs.
                if (this._count >= int.MaxValue)
                {
                    this._count = 1;
                }
            }
        }


        private void ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (e.ProgressPercentage == 100)
            {
                this.ExitAppAtApplicationExpired();
            }
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

        }

        private void ExitAppAtApplicationExpired()
        {
            // If no main window exists, nothing is shown or closed, and the worker has already
            // left its loop.
            if (MainWindow.Instance == null)
            {
                return;
            }

            try
            {
                SplashWindow.IsShuttingDown = true;
                MessageDialog.ShowProductMessage(LocalizationRecords.LocalizationStrings.Get("DISPOSE_CANCEL"));
                this._worker.CancelAsync();
            }
            catch
            {
            }

            // Kept in a separate try so the window still closes when the message or cancel step
            // throws. SkipCloseConfirm is set before Close so the close does not stop for
            // confirmation.
            try
            {
                Application.Current.Dispatcher.Invoke((Action)(delegate
                {
                    MainWindow.Instance.SkipCloseConfirm = true;
                    MainWindow.Instance.Close();
                }));
            }
            catch (Exception)
            {
            }
        }
    }
}
