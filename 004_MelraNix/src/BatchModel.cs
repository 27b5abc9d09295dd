/*
 * Wraps a transfer batch from the service as a bindable view model showing its date, thumbnail,
 * localized detail text, total size, progress and success or failure state. The constructor stores
 * the given BatchInfo and calls Init. Init runs UpdateBatchState once, starts a one-second
 * DispatcherTimer, then loads a thumbnail for the first file. Each tick asks the service for a
 * fresh status by BatchToken and feeds it back through UpdateBatchState. That method recomputes
 * state, error text, total size and progress under a lock, and stops the timer once the batch is
 * no longer running.
 */
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows.Threading;

namespace MelraNix
{
    public class BatchModel : BatchInfo
    {
        private string _DisplayTime;
        private ImageSource _Image;
        private long _TotalSize;
        private double _Progress;
        /// <summary>
        /// Replaced by the constructor's argument before any other member reads it.
        /// </summary>
        private BatchInfo _DependItem = new BatchInfo();
        private string _BatchDetail = "";
        /// <summary>
        /// Backing field of CurBatchState; it is public, so writing it directly skips the change
        /// notification.
        /// </summary>
        public BatchState _CurBatchState;
        private string _ErrorString = "";
        /// <summary>
        /// Rebuilt by UpdateBatchState only when the stage is completed or failed; otherwise it
        /// keeps its last list.
        /// </summary>
        public IList<BatchItemInfo> FailedFiles = new List<BatchItemInfo>();
        /// <summary>
        /// Time of the last status update; PrgTimer_Tick compares against it, so a tick within one
        /// interval of an update does nothing.
        /// </summary>
        private DateTime LastPrgTime = DateTime.Now;
        /// <summary>
        /// Created on the constructing thread; a DispatcherTimer raises Tick on that thread's
        /// dispatcher, so polling runs there.
        /// </summary>
        private DispatcherTimer prgTimer = new DispatcherTimer();
        public BatchModel(BatchInfo depend)
        {
            DependItem = depend;
            Init();
        }
        public BatchInfo DependItem
        {
            get { return _DependItem; }
            set
            {
                if (_DependItem != value)
                {
                    _DependItem = value;
                    base.OnPropertyChanged("DependItem");
                }
            }
        }
        public string DisplayTime
        {
            // Recomputed from AddTime on every read, so a value assigned through the setter lasts
            // only until the next read. The dots in the format are literal.
            get{ _DisplayTime = GetDataTime(this.AddTime).ToString("yyyy.MM.dd HH:mm");return _DisplayTime; }
            set
            {
                _DisplayTime = value;
                OnPropertyChanged("DisplayTime");
            }
        }
        public System.Windows.Media.ImageSource Image
        {
            get
            {
                // The default thumbnail for the content type is shown until Init assigns the
                // file's own thumbnail.
                if( null == this._Image)
                {
                    this._Image = Utils.GetDefaultThumbnail(this.ContentType);
                }
                return this._Image;
            }
            set
            {
                if( this._Image != value)
                {
                    this._Image = value;
                    this.OnPropertyChanged("Image");
                }
            }
        }
        public string BatchDetail
        {
            get
            {
                return _BatchDetail;
            }
            set
            {
                if (_BatchDetail != value)
                {
                    _BatchDetail = value;
                    OnPropertyChanged("BatchDetail");
                }
            }
        }
        public long TotalSize
        {
            get { return _TotalSize; }
            set { if (_TotalSize != value) { _TotalSize = value; OnPropertyChanged("TotalSize"); } }
        }
        public double Progress
        {
            get{return _Progress;}
            set { if (_Progress != value) { _Progress = value; OnPropertyChanged("Progress"); } }
        }
        public BatchState CurBatchState
        {
            get { return _CurBatchState; }
            // Unlike the other setters, this one raises the notification even when the value is
            // unchanged, which happens on every poll while the batch runs.
            set{_CurBatchState = value; OnPropertyChanged("CurBatchState");}
        }
        public string ErrorString
        {
            get { return _ErrorString; }
            set { if (_ErrorString != value) { _ErrorString = value; OnPropertyChanged("ErrorString"); } }
        }
        
        /// <summary>
        /// Async void: the constructor does not wait, so the thumbnail arrives later. Files[0] is
        /// read, so the batch must hold at least one file.
        /// </summary>
        private async void Init()
        {

            // For a batch that is already finished, the timer is not running yet, so nothing is
            // stopped here; it is started next and stopped by the first poll's UpdateBatchState.
            UpdateBatchState(DependItem);
            InitItemsEvent();
            string Filename = base.Files[0].FileName;
            if( this.BatchType == TransferType.Download)
            {
                // Downloads are looked up under the local save folder; uploads use the file name
                // as given.
                Filename = System.IO.Path.Combine(this.SavePath, base.Files[0].FileName);
            }
            this.Image = await Utils.GetFileThumbnail(Filename, ContentType);
        }
        public void UpdateBatchState(BatchInfo batch)
        {
            // Locks the instance because both the timer tick and outside callers update through
            // here.
            lock (this)
            {
                // Resetting this pushes the next service poll a full interval past any update,
                // including one passed in from outside.
                this.LastPrgTime = DateTime.Now;
                DependItem = batch;
                // The ContentType, Stage, FileCount and Files reads below come after this call.
                Utils.CloneSameNamedProperty(this.DependItem, this);

                // An unmatched content type leaves the format empty, so BatchDetail becomes an
                // empty string.
                var loc = "";
                if (this.ContentType == TransferItemContentType.Type_Video)
                {
                    loc = MainWindow.GetResourceString("NVideo");
                }
                else if (this.ContentType == TransferItemContentType.Type_Photo)
                {
                    loc = MainWindow.GetResourceString("NPic");
                }
                else if (this.ContentType == TransferItemContentType.Type_Music)
                {
                    loc = MainWindow.GetResourceString("NMusic");
                }
                else if (this.ContentType == TransferItemContentType.Type_Doc)
                {
                    loc = MainWindow.GetResourceString("NDocument");
                }

                // The resource string is a format whose {0} receives the file count.
                BatchDetail = String.Format(loc, this.FileCount);

                if (this.Stage == TransferStage.STAGE_COMPLETED || this.Stage == TransferStage.STAGE_FAILED)
                {
                    // Failures come from the files of the batch just passed in. Example: three
                    // files with one at STAGE_FAILED give one entry, state Fail and the
                    // failed-count text formatted with 1.
                    FailedFiles = DependItem.Files.ToList().Where(fi => fi.Stage == TransferStage.STAGE_FAILED).ToList();
                    CurBatchState = FailedFiles.Count > 0 ? BatchState.Fail : BatchState.Success;
                    loc = "";
                    if (this.ContentType == TransferItemContentType.Type_Video)
                    {
                        loc = MainWindow.GetResourceString("NVideoFailed");
                    }
                    else if (this.ContentType == TransferItemContentType.Type_Photo)
                    {
                        loc = MainWindow.GetResourceString("NPicFailed");
                    }
                    else if (this.ContentType == TransferItemContentType.Type_Music)
                    {
                        loc = MainWindow.GetResourceString("NMusicFailed");
                    }
                    else if (this.ContentType == TransferItemContentType.Type_Doc)
                    {
                        loc = MainWindow.GetResourceString("NDocumentFailed");
                    }
                    ErrorString = String.Format(loc, FailedFiles.Count);
                }
                else
                {
                    // Any stage other than completed or failed counts as running.
                    CurBatchState = BatchState.UnderDo;
                    ErrorString = "";
                }
                // The total first: progress divides by it.
                UpdateTotalSize();
                // Only running batches refresh progress; a finished one keeps its last value and
                // stops polling.
                if (BatchState.UnderDo == CurBatchState)
                {
                    UpdateBatchProgress();
                }
                else if (prgTimer.IsEnabled)
                {
                    prgTimer.Stop();
                }
            }
        }
        private void UpdateTotalSize()
        {
            // Example: file sizes 200 and 300 give a total of 500.
            long total = 0;
            foreach (var item in this.Files)
            {
                total += item.FileSize;
            }
            this.TotalSize = total;
        }

        private void UpdateBatchProgress()
        {
            long finished = 0;
            foreach (var item in this.Files)
            {
                finished += item.FinishedSize;
            }

            // Percent of bytes done over all files. Example: finished 100 and 150 of a 500 total
            // gives 50. The division is in double, so a zero total yields NaN or infinity, not an
            // exception.
            this.Progress = (double)finished / this.TotalSize * 100;
        }
        private void InitItemsEvent()
        {
            // The same one-second interval is also the minimum gap PrgTimer_Tick requires since
            // the last update.
            this.prgTimer.Interval = TimeSpan.FromMilliseconds(1000);
            prgTimer.Tick += PrgTimer_Tick;
            prgTimer.Start();
        }

        private void PrgTimer_Tick(object sender, EventArgs e)
        {
            // Without a batch or token there is nothing to query.
            if (null == DependItem || String.IsNullOrEmpty(DependItem.BatchToken))
            {
                return;
            }
            if ((DateTime.Now - this.LastPrgTime) < prgTimer.Interval)
            {
                return;
            }
            var wcf = WcfController.SharedInstance.GetServiceInterface();
            // No service connection: skip this tick and try again on the next one.
            if (wcf == null)
                return;
            // Synchronous service call on the timer's dispatcher thread; its result becomes the
            // new DependItem.
            var info = wcf.GetTransferStatus(DependItem.BatchToken);
            UpdateBatchState(info);
        }

        /// <summary>
        /// Parses a stamp of eight date digits, an underscore and six time digits. When the text
        /// does not match, TryParseExact leaves the out value at DateTime.MinValue, and that is
        /// returned.
        /// </summary>
        public static DateTime GetDataTime(string addtime)
        {
            var format = "yyyyMMdd_HHmmss";
            DateTime time;
            var matched = DateTime.TryParseExact(addtime, format, new System.Globalization.DateTimeFormatInfo(), System.Globalization.DateTimeStyles.None, out time);
            return time;
        }
    }
}
