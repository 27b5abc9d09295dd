/*
 * Runs an outgoing phone call in a modal dialog, working through the WCF proxy, and follows the
 * call's progress. On load it checks the number and the iOS pairing state, reads the phone state
 * once, and only from states 0, 9 or 10 starts a 500 ms polling timer and then requests the call.
 * Each poll updates the progress flags and the end-call button. State 2 starts a one-second
 * elapsed-time display. Ending the call through a polled idle state or the button goes through
 * ShowCallEnded, which stops the timers, shows the ended text and closes two seconds later.
 * _bEndCallManually and _bCallEnded keep late polls and timer ticks from acting after an end, and
 * OnClosed clears them.
 */
using CoreLib;
using LCService.Wcf.Contract;
using Gallaria.DLNAWinRT;
using System;
using System.Net;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Diagnostics;
using System.Runtime.CompilerServices;


namespace MelraNix
{
    /// <summary>
    /// CalloutDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CalloutDialog : DialogBase
    {
        /// <summary>
        /// Lock object held while UpdateCallingState switches on the polled phone state.
        /// </summary>
        private object _syncHandle = new object();
        /// <summary>
        /// Its Number is dialled on load, so it must be set before the dialog is shown;
        /// ShowDialogEx does this.
        /// </summary>
        public CoreLib.PhoneItem curPhoneItem;
        /// <summary>
        /// Tracks the last dialog opened, so ShowDialogEx can refuse a second one while it is still
        /// visible.
        /// </summary>
        protected static CalloutDialog dialog;
        private LCService.Wcf.Contract.ILCWcf proxy
        {
            // Taken from the shared controller on every access; UpdateCallingState closes the
            // dialog when this comes back null.
            get { return WcfController.SharedInstance.GetServiceInterface(); }
        }

        /// <summary>
        /// 500 ms poll timer, created anew in each StartPhoneCall that gets past the state request.
        /// </summary>
        private DispatcherTimer _upDateTimer;

        /// <summary>
        /// One-second timer for the elapsed-call display, created once on first use and then
        /// restarted.
        /// </summary>
        private DispatcherTimer _CallingTimer;
        /// <summary>
        /// Rises by one on each 500 ms poll while the call is connected, so it gains two per
        /// second.
        /// </summary>
        private double _nSeconds;
        private bool _bStartToTime;
        private bool _bAccept;
        private bool _bStarting;
        private bool _bCallEnded;
        private bool _bEndCallManually;
        /// <summary>
        /// Last polled state; btnEndCall_Click and ShowCallEnded request one when this is still
        /// null.
        /// </summary>
        private DlnaPhoneStateRT DlnaPhoneState;
        /// <summary>
        /// Whole seconds shown in the elapsed-call display.
        /// </summary>
        private int nCount = 0;
        public CalloutDialog()
        {
            InitializeComponent();
            InitEvent();
            InitCtrlText();
        }
        private void InitCtrlText()
        {
            tbTitle.Text = MainWindow.GetResourceString("CallOut");
            tbState.Text = MainWindow.GetResourceString("Calling");
            btnEndCall.Content = MainWindow.GetResourceString("EndCall");
        }
        private void InitEvent()
        {
            Loaded += CalloutDialog_Loaded;
        }

        private void CalloutDialog_Loaded(object sender, RoutedEventArgs e)
        {

            tbPhoneNumber.DataContext = curPhoneItem;
            btnEndCall.IsEnabled = true;

            if (Application.Current.MainWindow.Cursor == null)
            {
                Application.Current.MainWindow.Cursor = Cursors.Arrow;
            }

            ResetUI();

            // Starts dialling as soon as the window is loaded, after the number's binding and
            // button are set up.
            StartPhoneCall(curPhoneItem.Number);
        }

        protected override void SyncPosition()
        {
            Width = 240 + MainWindow.WndShadowSize;
            Height = 240 + MainWindow.WndShadowSize;

            base.SyncPosition();
        }

        /// <summary>
        /// Returns null without opening anything while an earlier dialog is visible; otherwise
        /// returns the result of ShowDialog.
        /// </summary>
        public static bool? ShowDialogEx(Window owner, ContactItem citem, CoreLib.PhoneItem pitem)
        {
            if (dialog != null && dialog.IsVisible)
            {
                return null;
            }

            dialog = new CalloutDialog();
            dialog.Owner = owner;
            dialog.curPhoneItem = pitem;
            dialog.DataContext = citem;
            
            return dialog.ShowDialog();
        }

        protected override  void OnClosed(EventArgs e)
        {
            // Clears progress state and stops both timers before the base close logic runs.
            ResetCalling();

            //重置end call 手动清空
            _bEndCallManually = false;
            _bCallEnded = false;
            btnEndCall.IsEnabled = true;
            base.OnClosed(e);
        }

        /// <summary>
        /// Clears the progress flags and counters and stops both timers, but leaves _bCallEnded and
        /// _bEndCallManually alone, so the guards stay in force until OnClosed.
        /// </summary>
        private void ResetCalling()
        {
            _bStarting = false;
            _bAccept = false;
            _bStartToTime = false;
            _nSeconds = 0;
            nCount   = 0;
            if (_upDateTimer != null && _upDateTimer.IsEnabled)
            {
                _upDateTimer.Stop();
            }

            if(_CallingTimer != null && _CallingTimer.IsEnabled)
            {
                _CallingTimer.Stop();
            }
        }
        
        private void ResetUI()
        {
            
                btnEndCall.Visibility = Visibility.Visible;
            
           
        }

        private async void StartPhoneCall(string strPhoneNum)
        {
            // For example, "  12 " trims to "12", whose length of 2 counts as invalid, so a
            // message is shown and the dialog closes.
            if (strPhoneNum.Trim().Length < 3)
            {
                MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("InvalidPhoneNumber"), "InvalidPhoneNumber", 0);
                this.CloseModalDialog(true);
                return;
            }

            //进入该界面先判断是否ios
            var isIos = MainWindow.IsPairedWithIOS;
            // With an unknown pairing state it returns before any timer starts, so nothing is
            // polled.
            if (isIos == null)
            {
                return;
            }

            try
            {
                if (isIos == true)
                {
                    // When paired with iOS the button starts disabled; polling re-enables it once
                    // state 3–6 or 9 is seen.
                    btnEndCall.IsEnabled = false;
                }
                else
                {
                    btnEndCall.IsEnabled = true;
                }
                DlnaPhoneStateRT phoneState = null;
                try
                {
                    // If this first state request fails, the NetworkFail message is shown and the
                    // dialog closes without starting a call.
                    var state = await this.proxy.GetPhoneState();
                    phoneState = state;
                }
                catch (Exception)
                {
                    MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("NetworkFail"), "NetworkFail", 0);
                    this.CloseModalDialog(true);
                    return;
                }

                _upDateTimer = new DispatcherTimer();
                _upDateTimer.Tick += timer_Tick;
                _upDateTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                // A call is placed only from states 0, 9 or 10. The poll timer starts before the
                // request, so polling runs while StartPhoneCall is awaited.
                if (phoneState != null && (phoneState.PhoneState == 0 || phoneState.PhoneState == 9 || phoneState.PhoneState == 10))
                {
                    _upDateTimer.Start();
                    await this.proxy.StartPhoneCall(strPhoneNum);
                    
                }
                else
                {
                    if (MainWindow.MainWnd.bCurConnected)
                    {
                        // The busy message appears only while the main window reports a
                        // connection, but the dialog closes either way.
                        MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("PhoneCallBusy"), "PhoneCallBusy", 0);
                    }
                    this.Close();
                }
            }

            catch (Exception ex)
            {
                // An HTTP status code on an inner WebException is cast to DataServiceError.
                // ConnectionRequired and a device-busy UPnP error close the dialog with no
                // message. Other UPnP errors show the SIM message. Every exception stops polling
                // and closes.
                if ((ex.InnerException as WebException)?.Response is HttpWebResponse)
                {
                    var resp = (ex.InnerException as WebException).Response as HttpWebResponse;
                    var status = (DataServiceError)resp.StatusCode;
                    switch (status)
                    {
                        case DataServiceError.ConnectionRequired:
                            break;
                        case DataServiceError.UpnpError:
                            if (Utils.ParserErrorResponse<UpnpError>(resp).ErrorCode == (int)UpnpErrorCode.ERROR2_DeviceIsBusy)
                            {
                                break;
                            }
                            else
                            {
                                MessageDilaog.ShowDialogEx(this, "", MainWindow.GetResourceString("SIMCardNotAvailable"), "SIMCardNotAvailable", 150);
                                break;
                            }
                        case DataServiceError.Unknown:
                            Utils.ParserErrorResponse<string>(resp);
                            break;
                    }
                }
                if(_upDateTimer != null && _upDateTimer.IsEnabled)
                {
                    _upDateTimer.Stop();
                }
                
                this.Close();

                Trace.WriteLine($"Mobile Calling got an exception = " + ex.Message);
            }
           
        }

        private void timer_Tick(object sender, object e)
        {

            // Counting starts only once state 1 has been seen.
            if (_bStartToTime)
            {
                _nSeconds++;
            }
            UpdateCallingState();
        }
        
        /// <summary>
        /// Polls the phone state once per tick and moves the dialog through its flags. Because the
        /// method is async void, its exceptions never reach timer_Tick; the catch below handles
        /// them.
        /// </summary>
        private async void UpdateCallingState()
        {
            if (proxy == null)
            {
                CloseModalDialog(true);
                return;
            }
            if (_bEndCallManually) return;
            DlnaPhoneStateRT state = null;
            try
            {
                state = await this.proxy.GetPhoneState();
                DlnaPhoneState = state;

                var bPaired = MainWindow.IsPairedWithIOS;
                if (bPaired == null)
                {
                    return;
                }
                // Checked again after the await, because the button or ShowCallEnded may have run
                // while the request was pending.
                if (_bEndCallManually || _bCallEnded)
                {
                    return;
                }

                lock (_syncHandle)
                {
                    switch (DlnaPhoneState.PhoneState)
                    {
                        case 0:// not doing anything
                        case 10://the other party let the phone call idle
                            // State 0 before any progress flag is set means the call has not
                            // begun, so it is ignored. State 10, or state 0 after any progress,
                            // ends the call.
                            if (DlnaPhoneState.PhoneState == 0 && _bStartToTime == false && _bAccept == false && _bStarting == false)
                            {
                                break;
                            }
                            _bStartToTime = false;
                            _bAccept = false;
                            if (_upDateTimer != null && _upDateTimer.IsEnabled)
                            {
                                _upDateTimer.Stop();
                            }
                            ShowCallEnded();
                            break;
                        case 1:// it is now connected
                            if (_bStartToTime == false)
                            {
                                _bStartToTime = true;
                            }
                            break;
                        case 2://accept it
                            if (_bAccept == false)
                            {
                                // When paired with iOS the button is hidden and timing starts at
                                // once. Otherwise timing starts after 3 s, unless the call has
                                // ended by then.
                                if (bPaired == true)
                                {
                                    btnEndCall.Visibility = Visibility.Collapsed;
                                    _bAccept = true;
                                    ShowPhoneCallingUI();
                                }
                                else
                                {
                                    _bAccept = true;
                                    var timer = new DispatcherTimer();
                                    timer.Interval = TimeSpan.FromMilliseconds(3000);
                                    timer.Tick += new EventHandler(delegate (object s, System.EventArgs eve)
                                    {
                                        if (_bEndCallManually == false && _bCallEnded == false)
                                        {
                                            ShowPhoneCallingUI();
                                        }
                                        // Stopping inside its own tick makes this a one-shot
                                        // timer.
                                        timer.Stop();
                                    });
                                    timer.Start();
                                }
                            }
                            break;
                        case 7:
                            //register the phone network/ CC_PENDING
                            _bStarting = true;
                            // The button is hidden when paired with iOS and shown otherwise.
                            btnEndCall.Visibility = (bPaired.Value == true) ? Visibility.Collapsed : Visibility.Visible;
                            break;
                        case 8:
                            //active a voice call;CC_ACTIVE
                            _bStarting = true;
                            btnEndCall.Visibility = (bPaired.Value == true) ? Visibility.Collapsed : Visibility.Visible;
                            break;
                        case 9://phone call is not started
                        case 3://CC_DIALING:
                        case 4://CC_ALERTING:
                        case 5://CC_INCOMING
                        case 6://CC_WAITING
                            _bStarting = true;
                            btnEndCall.IsEnabled = true;
                            // Forces the button enabled and visible so the user can cancel while
                            // the call is being set up.
                            btnEndCall.Visibility = Visibility.Visible;//必须显示  否则点不到
                            break;
                        default:
                            break;
                    }
                }
            }
            catch
            {
                //try to stop and close
                try
                {
                    // Reached when polling or state handling fails: it requests a stop, halts
                    // polling and closes. Any failure along the way is swallowed.
                    this.proxy.StopPhoneCall();
                    if (_upDateTimer != null)
                    {
                        _upDateTimer.Stop();
                    }
                    this.Close();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Setting _bEndCallManually first makes any poll or tick still pending return without
        /// acting.
        /// </summary>
        private async void btnEndCall_Click(object sender, RoutedEventArgs e)
        {
            var btn = sender as Button;
            btn.IsEnabled = false;
            Cursor curBak = null;
            _bEndCallManually = true;

            if (_upDateTimer != null && _upDateTimer.IsEnabled)
            {
                _upDateTimer.Stop();
            }
            var IsPairedIOS = MainWindow.IsPairedWithIOS;
            // If the pairing state is unknown it returns here, with polling already stopped and
            // the button left disabled.
            if (IsPairedIOS == null) return;

            // Ending needs a state to branch on. If none has been polled and the request fails, it
            // asks for a stop and closes.
            if (DlnaPhoneState == null)
            {
                try
                {
                    var state = await this.proxy.GetPhoneState();
                    this.DlnaPhoneState = state;
                }
                catch
                {
                    try
                    {
                        this.proxy.StopPhoneCall();
                    }
                    catch
                    {

                    }
                    this.Close();
                    return;
                }
            }
            if (IsPairedIOS.Value == true)
            {
                // On iOS with state 9 the call is cancelled through a session event instead of
                // StopPhoneCall, and the dialog closes at once.
                if (DlnaPhoneState.PhoneState == 9)
                {
                    SMSMgr.TheOnly.SendTypedSessionEvent(SessionEventArgs.EVENT_TYPE_CANCEL_PHONE_CALL);
                    btn.IsEnabled = true;
                    this.Close();
                    return;
                }
            }

            // The wait cursor is swapped in only when a cursor is set, so it is restored only in
            // that case.
            if (this.Cursor != null)
            {
                curBak = this.Cursor;
                this.Cursor = Cursors.Wait;
            }

            try
            {
                // A failed stop request is ignored; the dialog still shows the call as ended.
                await this.proxy.StopPhoneCall();
            }
            catch
            {

            }
            // Waits 2 s before showing the end. ShowCallEnded then waits 2 s more, so the dialog
            // closes about 4 s after the click.
            await Task.Delay(2 * 1000);
            if (curBak != null)
            {
                this.Cursor = curBak;
            }
            btn.IsEnabled = true;
            ShowCallEnded();
        }

        private async void ShowPhoneCallingUI()
        {
            // A late accept, such as one from the 3-second timer, does nothing once the call has
            // ended.
            if (_bCallEnded || _bEndCallManually)
            {
                return;
            }

            tbState.Text = "00:00";

            // Built only once, so repeated accepts do not add extra Tick handlers.
            if(_CallingTimer == null)
            {
                _CallingTimer = new DispatcherTimer();
                _CallingTimer.Interval = TimeSpan.FromMilliseconds(1000);
                _CallingTimer.Tick += _CallingTimer_Tick;
            }
            
            _CallingTimer.Start();
        }

        private void _CallingTimer_Tick(object sender, EventArgs e)
        {
            if (_bCallEnded || _bEndCallManually)
            {
                return;
            }

            nCount++;

            // A DateTime tick is 100 ns, so 10,000,000 ticks make one second. For example, nCount
            // 75 gives 750,000,000 ticks, or 1 min 15 s, shown as "01:15".
            tbState.Text = new DateTime(nCount* 10000000L).ToString("mm:ss");

        }

        private async void ShowCallEnded()
        {
            
            // Set before ResetCalling so that polls and ticks already queued stop acting.
            _bCallEnded = true;
            ResetCalling();

            if (DlnaPhoneState == null)
            {
                // Only used when no state was ever polled; the result is stored, not shown, and a
                // failed request leaves it unset.
                try
                {
                    var state = await this.proxy.GetPhoneState();
                    this.DlnaPhoneState = state;
                }
                catch
                {
                }
            }
           


            tbState.Text = MainWindow.GetResourceString("CallEnded");
            btnEndCall.Visibility = Visibility.Collapsed;
            // Not awaited, so this method returns while the 2-second close delay runs.
            DelayTobtnEndCallUI();
        }
        private async void DelayTobtnEndCallUI()
        {           
            await Task.Delay(2 * 1000);
            // Closing runs OnClosed, which resets the flags for a later dialog.
            Close();
        }


    }
}
