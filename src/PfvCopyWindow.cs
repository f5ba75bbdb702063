/*
 * Copies a list of files on a BackgroundWorker by running a given batch command once for each
 * source/destination pair, while a PfvRegion shows a progress bar and a cancel button. Copy shows
 * the region, wires up the button and the bar found by name, starts the worker and pumps messages
 * until it finishes. DoWork reports each index, ProgressChanged moves the bar, and
 * RunWorkerCompleted records the outcome and hides the region.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;

namespace netset
{
    /// <summary>
    /// One copy job: a source path and a destination path passed to the batch command.
    /// </summary>
    public class NetSetCopyList
    {
        public string Src;
        public string Dst;
    }

    public class PfvCopyWindow
    {
        private List<NetSetCopyList> _fileList;
        private PfvRegion _region;
        private BackgroundWorker _backgroundWorker;
        private ProgressBar _progress;
        /// <summary>
        /// Batch command run for each file, with the quoted source and destination as its argument.
        /// </summary>
        private string _command;
        private bool _copied;

        public PfvCopyWindow(List<NetSetCopyList> copyFile, PfvRegion copyRegion, string copyCmd)
        {
            _fileList = copyFile;
            _region = copyRegion;
            _command = copyCmd;
        }

        /// <summary>
        /// Returns true only when every file was copied; false when the copy was cancelled,
        /// failed partway or never started.
        /// </summary>
        public bool Copy() {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += new DoWorkEventHandler(DoWork);
            _backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(ProgressChanged);
            _backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(RunWorkerCompleted);
            _backgroundWorker.WorkerSupportsCancellation = true;

            _region.Show();
            _region.Update();

            // Both controls are looked up by name through all nested controls; without the button
            // the copy cannot be cancelled, and without the progress bar the worker never starts
            // and _copied keeps its current value.
            Control[] cmButton = _region.Controls.Find("ManInstButton", true);
            if (cmButton.Length > 0)
            {
                ((Button)cmButton[0]).Click += new EventHandler(Cancel_Click);
            }

            Control[] control = _region.Controls.Find("progressBar", true);
            if (control.Length > 0)
            {
                _progress = (ProgressBar)control[0];
                _progress.Minimum = 0;
                // Maximum is Count - 1 because DoWork reports the zero-based index, e.g. 5 files
                // report 0..4; an empty list gives a maximum of 0.
                _progress.Maximum = Math.Max(_fileList.Count - 1, 0);
                _progress.Value = 0;

                _backgroundWorker.WorkerReportsProgress = true;
                _backgroundWorker.RunWorkerAsync();

                // Copy blocks its caller, but Application.DoEvents keeps processing messages, so
                // the cancel click and the worker's progress and completion events can run.
                while (_backgroundWorker.IsBusy)
                {
                    Application.DoEvents();
                }
            }
            return _copied;
        }

        private void Cancel_Click(object sender, EventArgs e) {
            _backgroundWorker.CancelAsync();
        }

        private void DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = (BackgroundWorker)sender;
            for (int i = 0; i < _fileList.Count; i++)
            {
                // Progress is reported before the cancel check, so the bar shows index i even when
                // this iteration stops.
                worker.ReportProgress(i);

                if (worker.CancellationPending)
                {
                    e.Cancel = true;
                    break;
                }
                // A source file that does not exist, or a negative result from the batch call,
                // stops the remaining files and marks the run as cancelled.
                if (File.Exists(_fileList[i].Src)) {
                    // Source and destination are quoted, so that a path may hold spaces.
                    string arg = string.Format("\"{0}\" \"{1}\"", _fileList[i].Src, _fileList[i].Dst);
                    AppExec exec = new AppExec();
                    int nRet = exec.CallBatch(_command, arg);
                    if (nRet < 0)
                    {
                        e.Cancel = true;
                        break;
                    }
                }
                else
                {
                    e.Cancel = true;
                    break;
                }
            }
        }

        private void ProgressChanged(object sender, ProgressChangedEventArgs e) {
            _progress.Value = e.ProgressPercentage;
        }

        private void RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Setting e.Cancel in DoWork shows up here as Cancelled, so a cancel click, an absent
            // source file and a failed batch call all leave _copied false.
            _copied = !e.Cancelled && e.Error == null;
            _region.Hide();
        }
    }
}
