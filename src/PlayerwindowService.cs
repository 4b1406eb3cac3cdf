/*
 * Runs one WCF session per client that hosts a video player form and passes client calls on to
 * three places: the form's OCX player, a process-wide SDK instance and a TV-wall sequence
 * controller. A client calls CreateWindow first, which logs in to the backend if needed and builds
 * the form on the hidden UI thread. It then calls Show, and after that the IVS_OCX_* wrappers;
 * CloseWindow, Close or the keep-alive watchdog ends the session through Dispose. Player, window,
 * TV-wall and sequence events go back to the client over the callback channel taken from the
 * OperationContext of an earlier request. Most wrappers catch every exception, log it with the
 * session's objectid prefix and return a failure value: -1, 0, 1, null, an empty string or a
 * parsed CuResultCode. BackGroundWorker, IVSSdk, SingletonObj and TvWallController are reached
 * through their type names, so their state is shared by every session in the process.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using System.ServiceModel;
using IVS_OCX;
using JALLATIX.EIVS.CoreService;
using JALLATIX.EIVS.CoreService.Utils;
using JALLATIX.CU.OCX;
using System.Timers;
using System.Xml;
using System.Runtime.InteropServices;
using System.Globalization;
using JALLATIX.EIVS.CoreService.Exceptions;
using JALLATIX.CU.CommonBusiness;
using System.Threading.Tasks;
using JALLATIX.CU.Entity.DTO;
using JALLATIX.CU.Entity.DTO.TvWallTempScenario;
using JALLATIX.CU.LiveVideo.Business;
using JALLATIX.CU.Entity;
using JALLATIX.CU.Entity.DTO.TVWall;
using JALLATIX.CU.Entity.Device;
using JALLATIX.CU.Entity.DTO.Prototype;
using System.Windows;

namespace JALLATIX.CU.RemoteService
{
    /// <summary>
    /// PerSession makes WCF create one instance for each client session. The player form, callback
    /// context, watchdog timer and alive TV-wall list below therefore belong to a single client,
    /// while the state reached through type names is shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    public class PlayerWindowService : EIVS.Contract.IOcxPlayerWindow, EIVS.Contract.IOcx, IDisposable
    {
        #region define

        /// <summary>
        /// Size in bytes of the unmanaged buffer that each AES decode call fills. It is passed to
        /// IVS_OCX_Aes256CbcDecodeEx2 as the buffer length together with the buffer address.
        /// </summary>
        private const int BuffSize128 = 128;

        /// <summary>
        /// System.Timers.Timer.Interval is in milliseconds, so the watchdog runs every 30 seconds.
        /// </summary>
        private const double keepliveinterval = 30000d;

        /// <summary>
        /// Compared with TimeSpan.TotalSeconds, so this means 200 seconds, not milliseconds.
        /// Example: the last KeepAlive is at t=0. The ticks at 30 to 180 s reset the counter, the
        /// ticks at 210, 240, 270 and 300 s raise it to 4, and the tick at 330 s disposes the
        /// session.
        /// </summary>
        private const double timeoutkeeplive = 200d;

        #endregion

        #region private field

        /// <summary>
        /// The player form, taken from the pool in CreateWindow, or created fresh when that throws
        /// NullReferenceException. It is null until CreateWindow runs, and most wrappers reach it
        /// through the OcxPlayer property.
        /// </summary>
        private JALLATIX.CU.OCX.frmOCX _winVideoPlayer;

        /// <summary>
        /// Callback context of this client, captured from OperationContext.Current on a WCF request
        /// thread. Each forwarding handler gets the IOcxPlayerWindowCallback channel from it and
        /// drops the event while it is null.
        /// </summary>
        private OperationContext callbackcontext;

        /// <summary>
        /// Watchdog created and started in the constructor. It is stopped and disposed by Dispose,
        /// or by its own handler once keep-alives have been missing long enough.
        /// </summary>
        private System.Timers.Timer keeplivetimer;

        /// <summary>
        /// Time of the last KeepAlive, starting at construction time. The watchdog measures the gap
        /// from this value.
        /// </summary>
        private DateTime dtlastmodifytime;

        /// <summary>
        /// Number of consecutive watchdog ticks whose gap exceeded timeoutkeeplive. A fresh tick
        /// resets it to 0.
        /// </summary>
        private int notrecievekeeplivecount;

        /// <summary>
        /// Per-instance log prefix. Being readonly, it can only change in the constructor, and
        /// until that assignment it is the empty string.
        /// </summary>
        private readonly string objectid = string.Empty;

        /// <summary>
        /// TV-wall IDs added by IVS_OCX_SetTVWallWndLayout and removed by SetTVWallStop;
        /// IsTVWallAlive reads the list. It belongs to this session only, so walls set up by other
        /// clients never show up here.
        /// </summary>
        private readonly List<int> mAliveTVWall = new List<int>();

        /// <summary>
        /// Set at the end of Dispose(true), so later calls to Dispose return at once.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// True from RegOnTvWallHandleEvent until UnRegOnTvWallHandleEvent. Dispose uses it to
        /// decide whether the sequence handler must be detached.
        /// </summary>
        private bool isregtvwallseqhandle;

        /// <summary>
        /// Returns the form's OCX wrapper, or null when the form or its wrapper is missing, logging
        /// which one. A null result makes the calling wrapper throw NullReferenceException inside
        /// its own try, so that wrapper returns its failure value instead of faulting the client.
        /// </summary>
        private JALLATIX.CU.OCX.OcxWrapper OcxPlayer
        {
            get
            {
                if (_winVideoPlayer == null)
                {
                    LogService.Debug(objectid + @"AxIVS_OCXPlayer.AxIVS_OCXPlayer OcxPlayer _winVideoPlayer == null");
                }
                else if (_winVideoPlayer.OcxWrapper == null)
                {
                    LogService.Debug(objectid + @"AxIVS_OCXPlayer.AxIVS_OCXPlayer OcxPlayer _winVideoPlayer.OcxPlayer == null");
                }
                return _winVideoPlayer == null ? null : _winVideoPlayer.OcxWrapper;
            }
        }

        /// <summary>
        /// Set by SetCallbackcontext. When true, KeepAlive refreshes the shared
        /// IVSSdk.callbackcontext instead of this instance's field, and Dispose clears
        /// IVSSdk.IsCallBackContextExist.
        /// </summary>
        private bool alwayslive;

        #endregion

        #region constructor

        /// <summary>
        /// Runs when WCF creates the session instance. It logs whether a request context exists,
        /// generates the GUID log prefix, stamps the keep-alive time and starts the watchdog.
        /// Because the timer starts here, a client that never calls KeepAlive has its session
        /// disposed about 330 seconds after creation.
        /// </summary>
        public PlayerWindowService()
        {
           
            if (OperationContext.Current == null)
            {
                LogService.Debug(objectid + "OperationContext.Current == null");
            }
            else
            {
                LogService.Debug(objectid + "OperationContext.Current != null");
            }
            // These first log lines are written before objectid is assigned below, so they carry
            // an empty prefix.
            LogService.Debug(objectid);

            objectid = "Object uniqid is " + Guid.NewGuid() + @"==>>>";
        
            // The gap starts at construction, so the first 200 seconds count as alive even before
            // any KeepAlive arrives.
            dtlastmodifytime = DateTime.Now;

            keeplivetimer = new System.Timers.Timer();

            keeplivetimer.Interval = keepliveinterval;

            // With no SynchronizingObject set, Elapsed is raised on a thread-pool thread. The
            // handler, and the Dispose it may call, can therefore run at the same time as WCF
            // calls on this instance.
            keeplivetimer.Elapsed += new ElapsedEventHandler(keeplivetimer_Elapsed);

            keeplivetimer.Start();

        }

        /// <summary>
        /// Runs on a thread-pool thread every keepliveinterval. A gap of at most timeoutkeeplive
        /// seconds since the last KeepAlive resets the miss counter. Each longer gap adds one miss.
        /// Once the counter is already above 3, the fifth consecutive stale tick disposes the
        /// session.
        /// </summary>
        void keeplivetimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            DateTime currenttime = DateTime.Now;

            TimeSpan timelongspan = currenttime.Subtract(dtlastmodifytime);

            if (timelongspan.TotalSeconds <= timeoutkeeplive)
            {
                notrecievekeeplivecount = 0;
                return;
            }

            if (notrecievekeeplivecount > 3)
            {
                notrecievekeeplivecount = 0;
                LogService.DebugFormatted(@"{0} DateTime.Now.Subtract(dtlastmodifytime).TotalSeconds {1}  {2}  {3}",
                     /*0*/   objectid,
                    /*1*/  DateTime.Now.Subtract(dtlastmodifytime).TotalSeconds.ToString(),
                    /*2*/    dtlastmodifytime.ToString(),
                    /*3*/    DateTime.Now.ToString()
                    );

                // The timer is stopped here before Dispose stops and disposes it again. Dispose
                // then detaches handlers, cleans up the OCX and closes the form, just as if the
                // client had called Close.
                keeplivetimer.Stop();
                keeplivetimer.Dispose();
                this.Dispose();
                return;
            }

            notrecievekeeplivecount++;
        }

        /// <summary>
        /// Stores the host process id in the static BackGroundWorker.HostProcessPid, so the value
        /// is the same for every session in this process.
        /// </summary>
        public void SetPid(int pid)
        {
            OCX.BackGroundWorker.HostProcessPid = pid;
        }

        /// <summary>
        /// Makes this session the target of SDK-level callbacks by storing its request context in
        /// the static IVSSdk.callbackcontext and setting IsCallBackContextExist. A later session
        /// calling this replaces the stored context. Success and failure are returned as the
        /// strings "true" and "false", not as a bool.
        /// </summary>
        public String SetCallbackcontext()
        {
            try
            {
                LogService.Debug(objectid + @"SetCallbackcontext===>>");
                // Set before anything can throw, so even a failed call switches KeepAlive and
                // Dispose into the shared-context mode.
                alwayslive = true;
                if (null == OperationContext.Current)
                {
                    // A missing context is only logged: the static below is still overwritten with
                    // null, and IsCallBackContextExist is still set to true.
                    LogService.Debug(objectid + @"SetCallbackcontext OperationContext.Current is null ===>>");
                }
                OCX.IVSSdk.callbackcontext = OperationContext.Current;
                OCX.IVSSdk.IsCallBackContextExist = true;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return "false";
            }
            LogService.Debug(objectid + @"SetCallbackcontext end");
            return "true";
        }

        /// <summary>
        /// Stamps dtlastmodifytime so the watchdog's gap starts again from 0, and refreshes
        /// whichever context this session keeps. It always returns true and cannot report failure
        /// to the caller.
        /// </summary>
        public bool KeepAlive()
        {
            // With alwayslive set, only the shared SDK context is refreshed. Without it, only this
            // instance's field is refreshed. A session that called SetCallbackcontext therefore
            // never updates its own callbackcontext here.
            if (null != OperationContext.Current && alwayslive)
            {
                LogService.Debug(objectid + @"null != OperationContext.Current && alwayslive is true....");
                OCX.IVSSdk.callbackcontext = OperationContext.Current;
            }
            else if (null != OperationContext.Current)
            {
                LogService.Debug(objectid + @"null != OperationContext.Current && alwayslive is false....");
                callbackcontext = OperationContext.Current;
            }

            LogService.Debug(objectid + @"KeepAlive....");

            // Runs on every call, including calls with no request context, because this timestamp
            // is the only thing the watchdog reads.
            dtlastmodifytime = DateTime.Now;

            return true;
        }

        /// <summary>
        /// Makes sure the shared backend login exists, captures the callback context on the request
        /// thread, and then builds the form synchronously on the hidden UI thread. It must run
        /// before Show, SetWindowMax, CloseWindow and the OCX wrappers, all of which need
        /// _winVideoPlayer.
        /// </summary>
        public void CreateWindow()
        {
            LogService.Debug(objectid + @"PlayerWindowService CreateWindow begin===>>>");

            // Login state is shared by the process, so only a session that arrives while
            // IsLoginSuccess is false tries to log in. If Login returns false,
            // BackGroundWorker.Exit is called, and this method still goes on to create the window.
            if (!OCX.BackGroundWorker.IsLoginSuccess)
            {
                if (!OCX.BackGroundWorker.Login())
                {
                    OCX.BackGroundWorker.Exit();
                }
            }


            // Captured here rather than inside the delegate, because OperationContext.Current
            // belongs to the WCF request thread and is not set on the UI thread that runs the
            // delegate.
            callbackcontext = OperationContext.Current;

            if (null != callbackcontext)
            {
                LogService.Debug(objectid + @"PlayerWindowService CreateWindow callbackcontext!=null===>>>");
            }

            // Send blocks until the delegate has finished on the UI thread. When CreateWindow
            // returns, the form either exists or its creation error has been logged. WinForms
            // forms must be created on the thread that pumps their messages.
            HiddenApplicationContext.UISynchronizationContext.Send(k =>
                                                                       {
                                                                           try
                                                                           {
                                                                               LogService.Debug(objectid + @"PlayerWindowService CreateWindow===>>>");

                                                                               // from pool
                                                                               _winVideoPlayer = BackGroundWorker.OcxPool.GetObject().InternalResource;

                                                                               // The two form-level events are passed to the client
                                                                               // by the virtual handlers below; CloseWindow removes
                                                                               // both.
                                                                               _winVideoPlayer.IvsWindowEvent += _winVideoPlayer_IvsWindowEvent;

                                                                               _winVideoPlayer.IVS_OCX_Event += _winVideoPlayer_IvsEvent;

                                                                               // TopLevel false lets the form be parented inside
                                                                               // another window instead of standing as a top-level
                                                                               // window, and TopMost false keeps it from floating
                                                                               // above other windows.
                                                                               _winVideoPlayer.TopLevel = _winVideoPlayer.TopMost = false;

                                                                               LogService.Debug(objectid + @"<<<===PlayerWindowService CreateWindow");

                                                                               if (_winVideoPlayer.OcxWrapper != null)
                                                                               {
                                                                                   // Attached only when the form has an OCX wrapper;
                                                                                   // CloseWindow checks the same condition before
                                                                                   // detaching.
                                                                                   _winVideoPlayer.OcxWrapper.IVS_OCX_OnTVWall +=
                                                                                       Ocx_IVS_OCX_OnTVWall;
                                                                               }
                                                                               // Subscribes to the process-wide SDK instance. Every
                                                                               // session that created a window receives these SDK
                                                                               // events and forwards them to its own client.
                                                                               IVSSdk.OcxInstance.IVS_OCX_Event += OcxInstance_IVS_OCX_Event;
                                                                           }
                                                                           catch (NullReferenceException)
                                                                           {
                                                                               // Fallback path: a new form that is not taken from
                                                                               // the pool. It gets the two form-level handlers, but
                                                                               // neither the TV-wall handler nor the SDK-wide
                                                                               // subscription.
                                                                               _winVideoPlayer = new frmOCX();

                                                                               _winVideoPlayer.IvsWindowEvent += _winVideoPlayer_IvsWindowEvent;
                                                                               
                                                                               _winVideoPlayer.IVS_OCX_Event += _winVideoPlayer_IvsEvent;

                                                                              
                                                                               _winVideoPlayer.TopLevel = _winVideoPlayer.TopMost = false;
                                                                           }
                                                                           catch (Exception ex)
                                                                           {
                                                                               // Any other failure leaves _winVideoPlayer as far as
                                                                               // the try block got with it. Later calls that need
                                                                               // it then fail inside their own try blocks and
                                                                               // return their failure values.
                                                                               LogService.Error(objectid + ex);
                                                                           }

                                                                       }, null);

            if (null != callbackcontext)
            {
                LogService.Debug(objectid + @"PlayerWindowService CreateWindow end callbackcontext!=null===>>>");
            }
        }
       

        /// <summary>
        /// Forwards an event from the shared SDK instance to this client as
        /// OcxPlayer_IVS_OCX_Event. Events are dropped while no callback context exists. A failing
        /// send is logged and swallowed, so the code that raised the event is not disturbed.
        /// </summary>
        private void OcxInstance_IVS_OCX_Event(object sender, AxIVS_OCXPlayer._DIVS_OCXPlayerEvents_IVS_OCX_EventEvent e)
        {
            if (null != callbackcontext)
            {
                try
                {
                    LogService.DebugFormatted("Ocx ocx event,{0},{1}", e.lEventType, e.pEventContent);

                    var callback = callbackcontext.
                        GetCallbackChannel<EIVS.Contract.IOcxPlayerWindowCallback>();

                    callback.OcxPlayer_IVS_OCX_Event(e.lEventType, e.pEventContent);

                }
                catch (Exception ex)
                {
                    LogService.Error(objectid + ex);
                }
            }
        }

        /// <summary>
        /// Forwards TV-wall messages from this form's OCX wrapper to the client through
        /// TVWallEventHandle. ObjectDisposedException gets its own log line; it and every other
        /// exception are swallowed.
        /// </summary>
        private void Ocx_IVS_OCX_OnTVWall(object sender, AxIVS_OCXPlayer._DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent e)
        {
            LogService.Debug(@"Ocx_IVS_OCX_OnTVWall recieve a message:===>>" + e.pTVWallMsg);

            if (null != callbackcontext)
            {
                try
                {
                    LogService.Debug(@"Ocx_IVS_OCX_OnTVWall recieve a message2 :===>>" + e.pTVWallMsg);

                    var callback = callbackcontext.
                                GetCallbackChannel<EIVS.Contract.IOcxPlayerWindowCallback>();

                    callback.TVWallEventHandle(e.pTVWallMsg);
                    
                }
                
                catch (ObjectDisposedException)
                {
                    LogService.Error(@"ObjectDisposedException int Ocx_IVS_OCX_OnTVWall");
                }

                catch (Exception ex)
                {
                    LogService.Error(ex);
                }
            }
        }
       
        /// <summary>
        /// Moves, sizes and shows the form on the UI thread, reapplies the last display scale kept
        /// in SingletonObj, and returns the window handle the client uses to embed it. The double
        /// arguments are truncated toward zero, so a left of 10.9 becomes 10. Any failure returns
        /// 0, including a call made before CreateWindow.
        /// </summary>
        public int Show(double left, double top, double actualWidth, double actualHeight)
        {
            try
            {
                // Assigned inside the Send delegate. Because Send is synchronous, the value is set
                // before the return below reads it.
                int windowHandle = 0;
                //show and move
                HiddenApplicationContext.UISynchronizationContext.Send(k =>
                                                                           {
                                                                               _winVideoPlayer.Location = new System.Drawing.Point((int)left, (int)top);
                                                                               _winVideoPlayer.Width = (int)actualWidth;
                                                                               _winVideoPlayer.Height = (int)actualHeight;

                                                                               // Show is called only the first time; later calls
                                                                               // just move and resize the visible form.
                                                                               if (!_winVideoPlayer.Visible)
                                                                               {
                                                                                   _winVideoPlayer.Show();
                                                                               }
                                                                               // The scale is shared by the process, so this
                                                                               // applies the last value any session passed to
                                                                               // IVS_OCX_SetDisplayScale.
                                                                               _winVideoPlayer.OcxPlayer.IVS_OCX_SetDisplayScale(SingletonObj.PlayerScaleType);
                                                                               // IntPtr.ToInt32 throws OverflowException when a
                                                                               // 64-bit handle value does not fit in 32 bits; the
                                                                               // catch then makes the method return 0.
                                                                               windowHandle = _winVideoPlayer.WindowHandle.ToInt32();
                                                                           }, null);

                return windowHandle;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);

                return 0;
            }

        }

        /// <summary>
        /// Passes the form's window events, whose payload is in e.Args, to the client through the
        /// same OcxPlayer_IVS_OCX_Event method used for OCX events. It is virtual, so a derived
        /// service can replace the forwarding.
        /// </summary>
        protected virtual void _winVideoPlayer_IvsWindowEvent(object sender, IVSOcxEventArgs e)
        {
            if (callbackcontext != null)
            {
                try
                {
                    LogService.Debug(String.Format("Ocx window event,{0},{1}", e.Args.lEventType, e.Args.pEventContent));

                    var callback = callbackcontext.
                        GetCallbackChannel<EIVS.Contract.IOcxPlayerWindowCallback>();

                    callback.OcxPlayer_IVS_OCX_Event(e.Args.lEventType, e.Args.pEventContent);

                }
                catch (Exception ex)
                {
                    LogService.Error(objectid + ex);
                }
            }
        }

        /// <summary>
        /// Passes the form's IVS_OCX_Event to the client. Failures are logged and swallowed, and
        /// events are dropped while no callback context is stored.
        /// </summary>
        protected virtual void _winVideoPlayer_IvsEvent(object sender, IVSOcxEventEventArgs e)
        {
            if (callbackcontext != null)
            {
                try
                {
                    LogService.Debug(String.Format("Ocx ocx event,{0},{1}", e.Args.lEventType, e.Args.pEventContent));

                    var callback = callbackcontext.
                        GetCallbackChannel<EIVS.Contract.IOcxPlayerWindowCallback>();

                    callback.OcxPlayer_IVS_OCX_Event(e.Args.lEventType, e.Args.pEventContent);

                }
                catch (Exception ex)
                {
                    LogService.Error(objectid + ex);
                }
            }

        }

        /// <summary>
        /// Detaches all four handlers that CreateWindow subscribed, releases the OCX, closes the
        /// form on the UI thread, and then disposes the session. Handlers are removed first, so
        /// events raised during ReleaseOCX or Close are no longer forwarded. Any exception is
        /// logged and ends the sequence at that step.
        /// </summary>
        public void CloseWindow()
        {
            try
            {
                LogService.Debug(objectid + @"playerwindowservice close window===>>>");

                this._winVideoPlayer.IvsWindowEvent -= _winVideoPlayer_IvsWindowEvent;
               
                this._winVideoPlayer.IVS_OCX_Event -= _winVideoPlayer_IvsEvent;
                
                // IVSSdk.OcxInstance outlives this session. While the handler stays attached, the
                // SDK instance keeps this service object reachable and keeps forwarding to its
                // client.
                JALLATIX.CU.OCX.IVSSdk.OcxInstance.IVS_OCX_Event -= OcxInstance_IVS_OCX_Event;
                
                if (_winVideoPlayer.OcxWrapper != null)
                {
                    _winVideoPlayer.OcxWrapper.IVS_OCX_OnTVWall -= 
                        Ocx_IVS_OCX_OnTVWall;
                }


                // ReleaseOCX runs on the calling WCF thread; only the Close below is marshalled to
                // the UI thread.
                _winVideoPlayer.ReleaseOCX();

                HiddenApplicationContext.UISynchronizationContext.Send(k =>
                {
                    //close window
                    _winVideoPlayer.Close();
                }, null);
                
                // Close calls Dispose. If the form still has a wrapper, Dispose runs
                // IVS_OCX_Cleanup on it and closes and disposes the form again.
                this.Close();
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex.Message, ex);
            }
        }


        /// <summary>
        /// Deserializes the client's login entity into the static
        /// BackGroundWorker.CurrentLoginInfo, where every session sees it and
        /// GetTvWallLoginUserName reads it. It returns true without checking the deserialized
        /// result.
        /// </summary>
        public bool SetLoginUserInfo(string ocxData)
        {
            var loginInfo = Serializer.DeserializeToEntity<LoginInfo>(ocxData);

            OCX.BackGroundWorker.CurrentLoginInfo = loginInfo;

            return true;
        }

        public int IVS_OCX_GetMouseWnd()
        {
            // Stays -1 when the player is missing or the call throws; otherwise it holds the OCX
            // result.
            int iRet = -1;

            try
            {
                iRet = OcxPlayer.IVS_OCX_GetMouseWnd();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetMouseWnd result is " + iRet);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;

        }

        public int IVS_OCX_SetDisplayScale(int ulDisplayScale)
        {
            int iRet = -1;

            try
            {
                iRet = OcxPlayer.IVS_OCX_SetDisplayScale(ulDisplayScale);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetDisplayScale result is " + iRet);

                // Stored only when the OCX call returns without throwing, whatever code it
                // returns. Show reapplies this value for every session.
                SingletonObj.PlayerScaleType = ulDisplayScale;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public int IVS_OCX_SetTitlebar(int show)
        {
            int iRet = -1;

            try
            {
                iRet = OcxPlayer.IVS_OCX_SetTitlebar(show);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTitlebar result is " + iRet);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        /// <summary>
        /// Last title-bar state requested through IVS_OCX_ShowTitlebar. SetOcxVisible restores the
        /// bar from it after hiding.
        /// </summary>
        private bool m_ShowTitlebar = false;

        public int IVS_OCX_ShowTitlebar(bool show)
        {
            int iRet = -1;

            try
            {
                // Recorded before the OCX call, so it keeps the requested state even when the call
                // throws.
                m_ShowTitlebar = show;

                iRet = OcxPlayer.IVS_OCX_ShowTitlebar(show);

                
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_ShowTitlebar result is " + iRet);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }
        /// <summary>
        /// Last toolbar state requested through IVS_OCX_ShowToolbar. Like the title-bar flag, it is
        /// written before the OCX call and read by SetOcxVisible.
        /// </summary>
        private bool m_ShowToolbar = false;

        public int IVS_OCX_ShowToolbar(bool show)
        {
            int iRet = -1;

            try
            {
                m_ShowToolbar = show;
                iRet = OcxPlayer.IVS_OCX_ShowToolbar(show);


                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_ShowToolbar result is " + iRet);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public int IVS_OCX_SetWndLayout(uint lWindowsNum)
        {
            int iRet = -1;

            try
            {
                iRet= OcxPlayer.IVS_OCX_SetWndLayout(lWindowsNum);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetWndLayout result is " + iRet);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public uint IVS_OCX_SetActiveWnd(uint wndId)
        {
            // The result is unsigned, so a failure returns 0 here rather than -1.
            uint iRet = 0;

            try
            {
                iRet = OcxPlayer.IVS_OCX_SetActiveWnd(wndId);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetActiveWnd result is " + iRet);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public uint IVS_OCX_GetSelectWnd()
        {
            // A failure also returns 0, because the result type is unsigned.
            uint iRet = 0;
            try
            {

                iRet = OcxPlayer.IVS_OCX_GetSelectWnd();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetSelectWnd result is " + iRet);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        /// <summary>
        /// 启用或关闭GPU
        /// </summary>
        /// <param name="bEnable"> 0:关闭GPU  非0:启用GPU   </param>
        /// <returns> -1when fail</returns>
        public int IVS_OCX_EnableGPU(int bEnable)
        {
            int iRet = -1;

            try
            {
                // bEnable is passed through unchanged; -1 is returned only when the call throws or
                // the player is missing.
                iRet = OcxPlayer.IVS_OCX_EnableGPU(bEnable);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_EnableGPU result is " + iRet);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }

            return iRet;
        }

        public int IVS_OCX_Cleanup()
        {
            int iRet = -1;
            try
            {
                // Cleans up through this window's wrapper; Dispose calls the same method directly
                // on the wrapper during teardown.
                iRet = OcxPlayer.IVS_OCX_Cleanup();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_Cleanup result is " + iRet);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public int IVS_OCX_Init()
        {
            try
            {
                // Uses the shared IVSSdk.OcxInstance rather than this window's player, so it does
                // not depend on CreateWindow.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_Init();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_Init result is " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return -1;
            }
        }

        public int IVS_OCX_SetToolbar(uint pToolbar)
        {
            int iRet = -1;

            try
            {
                iRet = OcxPlayer.IVS_OCX_SetToolbar(pToolbar);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetToolbar result is " + iRet);

                
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
            return iRet;
        }

        public virtual int IVS_OCX_StartRealPlay(string pMediaPara, string pCameraCode, int lWndID, int transId)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlay:" + pMediaPara + " " + pCameraCode + " " + lWndID);

                // Always calls the async OCX entry point. transId is cast to uint, so -1 arrives
                // as 4294967295.
                int iRet = OcxPlayer.IVS_OCX_StartRealPlay_Async(pMediaPara, pCameraCode, lWndID, (uint)transId);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlay result is " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_StartRealPlay Error == >>", ex);
                return -1;
            }
        }

        //switch to async function
        public virtual int IVS_OCX_StartRealPlayTVWall(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlayTVWall begin ===>>>");

                // Deserialized so the encrypted SmuPass can be replaced before the parameters are
                // serialized again for the OCX.
                var realplayParam = Serializer.DeserializeToEntity<TVWallRealplayParamEntity>(pRealplayParam);
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                // The pointer is passed as an unsigned 64-bit integer, with the buffer's size. On
                // decode failure the buffer is freed at once and -1 is returned.
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(realplayParam.SmuPass, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_StartRealPlayTVWall : IVS_OCX_Aes256CbcDecodeEx2 failed == >>" + ret);
                    return -1;
                }

                // IntPtr.ToString gives the buffer address as decimal text. The serialized
                // parameters therefore carry the address of the decoded value rather than the
                // value.
                realplayParam.SmuPass = p.ToString();
                // The serializer output is wrapped in a Content root element, the same wrapping
                // used by every decode-and-substitute method here.
                string parsampara = "<Content>" + Serializer.SerializeToXml(realplayParam) + "</Content>";
                int iRet = OcxPlayer.IVS_OCX_StartRealPlayTVWall_Async(ulTVWallID, pCameraCode, parsampara, ulWndID, transId);
                // Freed only after the OCX call returns, because the address inside parsampara has
                // to point at live memory during that call.
                Marshal.FreeHGlobal(p);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlayTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_StartRealPlayTVWall Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopRealPlayTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopRealPlayTVWall begin ===>>>");

                // The async stop entry point is used, to match the async start above.
                int iRet = OcxPlayer.IVS_OCX_StopRealPlayTVWall_Async(ulTVWallID, ulWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopRealPlayTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetDeviceName(uint ulWindowID, string pDevName)
        {
            try
            {
                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_SetDeviceName begin===>>>");

                // Returns the OCX code, or -1 if the player is missing or the call throws.
                int iRet = OcxPlayer.IVS_OCX_SetDeviceName(ulWindowID, pDevName);

                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_SetDeviceName result is " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetTvwDeviceName(uint ulWindowID, string pDevName, uint ulStatus)
        {
            try
            {
                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_SetTvwDeviceName begin===>>>");

                // ulStatus is passed through unchanged next to the device name.
                int iRet = OcxPlayer.IVS_OCX_SetTvwDeviceName(ulWindowID, pDevName, ulStatus);

                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_SetTvwDeviceName result is " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_GetFreeWnd()
        {
            try
            {
                // Returns the OCX result, or -1 only when the call throws.
                int iRet = OcxPlayer.IVS_OCX_GetFreeWnd();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetFreeWnd result is " + iRet);

                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_GetMediaInfo(uint ulWndID)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetMediaInfo input " + ulWndID);

                // An empty string is also the failure result, so a caller cannot tell a failure
                // from an empty media-info reply.
                String iRet = OcxPlayer.IVS_OCX_GetMediaInfo(ulWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetMediaInfo result " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return "";
            }
        }

        /// <summary>
        /// Setting Normal first makes WinForms apply Maximized again even when the form is already
        /// maximized, because assigning an unchanged WindowState does nothing. It runs on the UI
        /// thread through Send and needs CreateWindow to have run.
        /// </summary>
        public void SetWindowMax()
        {
            try
            {
                HiddenApplicationContext.UISynchronizationContext.Send(k =>
                {
                    _winVideoPlayer.WindowState = FormWindowState.Normal;
                    _winVideoPlayer.WindowState = FormWindowState.Maximized;
                }, null);

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
        }

        public virtual int IVS_OCX_StopRealPlay(int lWndID)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopRealPlay input " + lWndID);
                // Uses the async stop, the counterpart of the async start used by
                // IVS_OCX_StartRealPlay.
                int iRet = OcxPlayer.IVS_OCX_StopRealPlay_Async(lWndID);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopRealPlay result " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_StopRealPlay Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetWndDrag(uint ulWndID, uint ulEnable)
        {
            try
            {
                // The two numbers are joined without a separator, so window 3 with enable 1 is
                // logged as 31.
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetWndDrag " + ulWndID + ulEnable);
                int iRet = OcxPlayer.IVS_OCX_SetWndDrag(ulWndID, ulEnable);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetMediaInfo result " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }
        

        #region 智能分析规则设置相关（未使用）

        public int IVS_OCX_EnableDraw(uint ulWindowID)
        {
            return 0;
            
        }

        public int IVS_OCX_DisableDraw(uint ulWindowID)
        {
            return 0;
        }

        public int IVS_OCX_SetRelationShip(uint ulWindowID, uint ulGraphicA, uint ulGraphicB,
                                           uint ulRelationShipType)
        {
            return 0;
        }

        public int IVS_OCX_DeleteGraphics(uint ulWindowID)
        {
            return 0;
        }

        public int IVS_OCX_DeleteGraphicsByGroup(uint ulWindowID, uint ulGroupId)
        {
            return 0;
        }

        public int IVS_OCX_DeleteGraphicsSelected(uint ulWindowID)
        {
            return 0;
        }

        public int IVS_OCX_SelectCancel(uint ulWindowID)
        {
            return 0;
        }

        public int IVS_OCX_SelectGraphicByGroup(uint ulWindowID, uint ulGroupId)
        {
            return 0;
        }

        public int IVS_OCX_SetIAToolbar(uint dwToolbarBtn)
        {
            return 0;
        }

        public int IVS_OCX_DrawGraphics(uint ulWindowID, string pGraphicsXml)
        {
            return 0;
        }

        public int IVS_OCX_StopDrawGraphics(uint ulWindowID, uint ulGraphicGroup)
        {
            return 0;
        }

        public string IVS_OCX_QueryDeviceList(uint ulDeviceType, string pReqGetList)
        {
            return "";
        }

        public string IVS_OCX_GetGraphics(uint ulWindowID)
        {
            return "";
        }

        public string IVS_OCX_GetGraphicsByPercent(uint ulWindowID)
        {
            return "";
        }

        public int IVS_OCX_SetGraphicsByPercent(uint ulWindowID, string pGraphicsXml)
        {
            return 0;
        }

        public string IVS_OCX_GetGraphicsByGroup(uint ulWindowID, uint ulGroupId)
        {
            return "";
        }

        public int IVS_OCX_SetGraphics(uint ulWindowID, string pGraphicsXml)
        {
            return 0;
        }

        /// <summary>
        /// Makes up to three login attempts and stops at the first ResultCode of 0; only then is
        /// the entity stored in BackGroundWorker.CurrentLoginInfo. It returns -1 when the input
        /// does not deserialize or anything throws, and otherwise the last code parsed.
        /// </summary>
        public int IVS_OCX_Login(string logininfo)
        {
            try
            {
                int iRet = -1;

                LogService.Debug(objectid + "IVS_OCX_Login");

                var stLoginfo = Serializer.DeserializeToEntity<LoginInfo>(logininfo);

                if (null != stLoginfo)
                {
                    LogService.Debug(objectid + "null!=loginInfo");

                    // The post-decrement test runs the body with 3, 2 and 1, which gives three
                    // attempts.
                    int currentTryTimes = 3;

                    while (currentTryTimes-- > 0)
                    {
                        String sRes = "";

                        // A non-empty DomainName selects IVS_OCX_WinUserLogin. userType is 2 when
                        // a password is present and 1 when it is not, and is passed on as-is.
                        if (!String.IsNullOrEmpty(stLoginfo.DomainName))
                        {
                            uint userType;

                            if (!String.IsNullOrEmpty(stLoginfo.LoginPassword))
                            {
                                userType = 2;
                            }
                            else
                            {
                                userType = 1;
                            }
                            // The stored password is encrypted. It is decoded with
                            // SingletonObj.KmcKey on each attempt and the result is passed
                            // straight to the login call.
                            sRes = OCX.IVSSdk.OcxInstance.IVS_OCX_WinUserLogin(
                                stLoginfo.LoginName,
                                OCX.IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx(stLoginfo.LoginPassword, SingletonObj.KmcKey),
                                stLoginfo.LoginIp,
                                (uint)stLoginfo.LoginPort,
                                stLoginfo.DomainName,
                                userType,
                                3
                                );
                        }
                        else
                        {
                            sRes = OCX.IVSSdk.OcxInstance.IVS_OCX_Login(
                                    stLoginfo.LoginName,
                                    OCX.IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx(stLoginfo.LoginPassword, SingletonObj.KmcKey),
                                    stLoginfo.LoginIp,
                                    (uint)stLoginfo.LoginPort,
                                    3
                                    );
                        }


                        System.Xml.XmlDocument xmlDoc = new XmlDocument();
                        try
                        {
                            // A malformed reply is logged and leaves xmlDoc empty.
                            // SelectSingleNode then finds no Content node, and iRet keeps its
                            // value from the previous attempt (-1 on the first).
                            xmlDoc.LoadXml(sRes);
                        }
                        catch (Exception ex)
                        {
                            LogService.Error(ex);
                        }

                        // Expects a root Content element with a ResultCode child; a ResultCode
                        // whose text is 0 sets iRet to 0 and ends the loop. Non-numeric ResultCode
                        // text makes int.Parse throw, which ends all attempts, and the outer catch
                        // returns -1.
                        XmlNode Content = xmlDoc.SelectSingleNode("Content");
                        if (null != Content)
                        {
                            XmlNode ResultCode = Content.SelectSingleNode("ResultCode");
                            if (null != ResultCode)
                            {
                                iRet = int.Parse(ResultCode.InnerText);
                            }
                        }

                        LogService.Debug(objectid +
     @" IVS_OCX_Login result is " + iRet.ToString(CultureInfo.InvariantCulture));

                        if (iRet == 0)
                        {
                            OCX.BackGroundWorker.CurrentLoginInfo = stLoginfo;
                            break;
                        }
                    }
                }

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public uint IVS_OCX_Set3DPTZ(uint ulWindowID, uint ulStart3D)
        {
            try
            {
                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_Set3DPTZ" + ulWindowID + " " + ulStart3D);

                uint iRet = OcxPlayer.IVS_OCX_Set3DPTZ(ulWindowID, ulStart3D);

                LogService.Debug(objectid + "PlayerWindowService IVS_OCX_Set3DPTZ result " + iRet);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // The result type is unsigned, so 0 is the failure value here.
                return 0;
            }
        }
        #endregion

        public virtual int IVS_OCX_SetTVWallWndLayout(uint ulTVWallID)
        {
            try
            {
                // The Contains check keeps the list free of duplicates. The ID is recorded before
                // the OCX call, so IsTVWallAlive reports true even when the call fails or throws.
                // IDs above int.MaxValue are stored as negative numbers after the cast.
                if (!mAliveTVWall.Contains((int)ulTVWallID))
                {
                    mAliveTVWall.Add((int)ulTVWallID);
                }

                int iRet = OcxPlayer.IVS_OCX_SetTVWallWndLayout(ulTVWallID);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTVWallWndLayout result is " + iRet.ToString(CultureInfo.InvariantCulture));
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_SetTVWallPaneStatus(uint ulTVWallID, uint ulPaneID, uint ulPaneStatus)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTVWallPaneStatus begin ===>>>");

                // All three IDs are passed through unchanged; the OCX result, or -1 on an
                // exception, goes back to the client.
                int iRet = OcxPlayer.IVS_OCX_SetTVWallPaneStatus(ulTVWallID, ulPaneID, ulPaneStatus);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTVWallPaneStatus result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }


        public virtual int IVS_OCX_StopTvuRealPlay(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SIVS_OCX_StopTvuRealPlay begin ===>>>");

                // The synchronous Tvu stop, the counterpart of IVS_OCX_StartTvuRealPlay.
                int iRet = OcxPlayer.IVS_OCX_StopTvuRealPlay(ulTVWallID, ulWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopTvuRealPlay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// Follows the same decode, substitute, serialize and free sequence as
        /// IVS_OCX_StartRealPlayTVWall, but calls the synchronous Tvu entry point, which takes no
        /// transaction id.
        /// </summary>
        public virtual int IVS_OCX_StartTvuRealPlay(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint transId)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartTvuRealPlay begin ===>>>");
                var realplayParam = Serializer.DeserializeToEntity<TVWallRealplayParamEntity>(pRealplayParam);

                // Allocated before the decode; the failure branch and the success path each free
                // it once.
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(realplayParam.SmuPass, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_StartTvuRealPlay : IVS_OCX_Aes256CbcDecodeEx2 failed == >>" + ret);
                    return -1;
                }

                // The address text replaces SmuPass, so the Tvu call reads the decoded value from
                // the buffer freed just after it returns.
                realplayParam.SmuPass = p.ToString();
                string parsampara = "<Content>" + Serializer.SerializeToXml(realplayParam) + "</Content>";
                int iRet = OcxPlayer.IVS_OCX_StartTvuRealPlay(ulTVWallID, pCameraCode, parsampara, ulWndID);
                Marshal.FreeHGlobal(p);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartTvuRealPlay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_StartTvuRealPlay Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// The same decode-and-substitute sequence, with a camera list in place of a single camera
        /// code, and transId passed on to the OCX.
        /// </summary>
        public virtual int IVS_OCX_StartRealPlayTVWallPatrol(uint ulTVWallID, string pCameraList, string pRealplayParam, uint ulWndID, uint transId)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlayTVWallPatrol begin ===>>>");
                var realplayParam = Serializer.DeserializeToEntity<TVWallRealplayParamEntity>(pRealplayParam);

                // The buffer has to stay allocated until the patrol call below has returned.
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(realplayParam.SmuPass, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_StartRealPlayTVWallPatrol : IVS_OCX_Aes256CbcDecodeEx2 failed == >>" + ret);
                    return -1;
                }

                realplayParam.SmuPass = p.ToString();
                string parsampara = "<Content>" + Serializer.SerializeToXml(realplayParam) + "</Content>";
                int iRet = OcxPlayer.IVS_OCX_StartRealPlayTVWallPatrol(ulTVWallID, pCameraList, parsampara, ulWndID, transId);
                Marshal.FreeHGlobal(p);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartRealPlayTVWallPatrol result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual string IVS_OCX_TvuStartPatrol(string reqXml)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_TvuStartPatrol begin ===>>>");

                // Returns null on failure, unlike most string wrappers in this class, which return
                // an empty string.
                string iRet = OcxPlayer.IVS_OCX_TvuStartPatrol(reqXml);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_TvuStartPatrol result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return null;
            }
        }

        public virtual int IVS_OCX_SetWndType(uint ulWndID, uint ulType)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetWndType begin ");

                // ulType is passed through unchanged, and IVS_OCX_GetWndType reads it back from
                // the OCX.
                int iRet = OcxPlayer.IVS_OCX_SetWndType(ulWndID, ulType);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetWndType result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_GetWndType(uint ulWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_GetWndType(ulWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetWndType result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }


        public int IVS_OCX_IALocusOverly(uint ulWinID, uint ulRuleType, uint ulStartOverly)
        {
            try
            {
                // All three values go to the OCX unchanged; -1 signals an exception.
                int iRet = OcxPlayer.IVS_OCX_IALocusOverly(ulWinID, ulRuleType, ulStartOverly);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_IALocusOverly result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_IALocusOverlyEx(uint ulWinID, uint ulRuleType, uint ulStartOverly, string nvrCode)
        {
            try
            {
                // Same as IVS_OCX_IALocusOverly, with nvrCode added.
                int iRet = OcxPlayer.IVS_OCX_IALocusOverlyEx(ulWinID, ulRuleType, ulStartOverly, nvrCode);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_IALocusOverlyEx result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

       

        /// <summary>
        /// 设置摄像机切换窗口
        /// </summary>
        /// <param name="ulWndID">窗口ID，用于参数校验，取值：ALL。不处理该参数，仅做参数校验用</param>
        /// <param name="ulStyle">摄像机切换窗口样式，取值：LIVEVIDEO_CAMERASWITCH_WND_STYLE_TRANSPARENT（透明）或LIVEVIDEO_CAMERASWITCH_WND_STYLE_DEFAULT（灰色）。</param>
        /// <returns></returns>
        public int IVS_OCX_SetCameraSwitchWnd(uint ulWndID, uint ulStyle)
        {
            try
            {
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetCameraSwitchWnd begin===>>>");

                // Both values are passed to the OCX unchanged; the doc comment above gives the
                // allowed styles.
                int iRet = OcxPlayer.IVS_OCX_SetCameraSwitchWnd(ulWndID, ulStyle);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetCameraSwitchWnd result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// Builds domain:login:ip from the shared login info, so DomainName D, LoginName U and
        /// LoginIp H give D:U:H. An empty DomainName leaves a leading colon.
        /// </summary>
        public string GetTvWallLoginUserName()
        {
            string username = OCX.BackGroundWorker.CurrentLoginInfo.DomainName + ":"
                              + OCX.BackGroundWorker.CurrentLoginInfo.LoginName + ":"
                              + OCX.BackGroundWorker.CurrentLoginInfo.LoginIp;

            LogService.Debug(objectid + @"GetTvWallLoginUserName===>>>" + username);

            return username;
        }

        public int IVS_OCX_Logout()
        {
            int iRet = -1;
            try
            {

                // Acts on the shared SDK instance, not on this window's player.
                iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_Logout();
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_Logout result is " + iRet.ToString(CultureInfo.InvariantCulture));

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
                return iRet;
        }

        /// <summary>
        /// Asks WPF and WinForms to shut down, then kills the process in finally. The process
        /// therefore ends even if Application.Current is null and Shutdown throws.
        /// </summary>
        public void CloseProcess()
        {
            try
            {
                System.Windows.Application.Current.Shutdown();
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService CloseProcess Error == >>", ex);
            }
            finally
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// Stops the keep-alive process through BackGroundWorker, then exits WinForms and kills
        /// this process in finally. Because Kill runs in the finally block before the method
        /// returns, the process ends before WCF can send the 0 or -1 result.
        /// </summary>
        public int ChangeUser(string logininfo)
        {
            try
            {
                LogService.InfoFormatted(
                    "Enter PlayerWindowService ChangeUser");

                BackGroundWorker.CloseKeepAliveProcess();
                return 0;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService ChangeUser Error == >>", ex);
                return -1;
            }
            finally
            {
                System.Windows.Forms.Application.Exit();
                Process.GetCurrentProcess().Kill();
            }
        }

        public void IVS_OCX_RefreshWnd(uint itype)
        {
            try
            {
                // itype is passed through; SetOcxVisible uses 0 when showing and 1 when hiding.
                OcxPlayer.IVS_OCX_RefreshWnd(itype);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
        }

        public string IVS_OCX_GetDecoderList()
        {
            try
            {
                // Uses the shared SDK instance; an empty string marks a failure.
                string iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_GetDecoderList();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetDecoderList result is " + iRet);
                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return "";
            }

        }

        public string IVS_OCX_GetDecoderConfig(string pDecoderId)
        {
            try
            {
                // Returns the SDK's configuration text, or an empty string if the call throws.
                string iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_GetDecoderConfig(pDecoderId);

                LogService.DebugFormatted(objectid + @"PlayerWindowService IVS_OCX_GetDecoderConfig result is ", iRet);
                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return "";
            }

        }

        public int IVS_OCX_SetDecoderConfig(string pConfigXml)
        {
            try
            {
                // Sends the configuration XML to the shared SDK and returns its code, or -1 on an
                // exception.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_SetDecoderConfig(pConfigXml);

                LogService.DebugFormatted(objectid + @"PlayerWindowService IVS_OCX_SetDecoderConfig result is", iRet);
                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// Post queues the work on the UI thread and returns at once, so the client does not wait
        /// for the refresh. Showing refreshes with 0 and then reapplies the remembered bar states.
        /// Hiding turns both bars off and refreshes with 1.
        /// </summary>
        public void SetOcxVisible(bool isvisible)
        {
            HiddenApplicationContext.UISynchronizationContext.Post(k =>
            {
                LogService.Debug(objectid + @"IVS_OCX_RefreshWnd Start == >>");

                if (isvisible)
                {
                    IVS_OCX_RefreshWnd(0);
                    IVS_OCX_ShowTitlebar(m_ShowTitlebar);
                    IVS_OCX_ShowToolbar(m_ShowToolbar);
                }
                else
                {
                    // ShowTitlebar and ShowToolbar overwrite the remembered flags, so they are
                    // saved first and restored below. Example: with the toolbar on, hiding turns
                    // the OCX toolbar off but leaves m_ShowToolbar true, so the next show turns it
                    // back on.
                    var showtool = m_ShowToolbar;
                    var showtitle = m_ShowTitlebar;

                    IVS_OCX_ShowTitlebar(false);
                    IVS_OCX_ShowToolbar(false);

                    IVS_OCX_RefreshWnd(1);

                    m_ShowToolbar = showtool;
                    m_ShowTitlebar = showtitle;
                }

                LogService.Debug(objectid + @"IVS_OCX_RefreshWnd End == >>");
            }, null);

        }

        /// <summary>
        /// Reads only this session's list, so a wall registered by another session is reported as
        /// not alive.
        /// </summary>
        public bool IsTVWallAlive(int pTVWallId)
        {
            return mAliveTVWall.Contains(pTVWallId);
        }

        /// <summary>
        /// Returns true when the ID was present and has been removed, and false when it was not
        /// there.
        /// </summary>
        public bool SetTVWallStop(int tvwallId)
        {
            if (mAliveTVWall.Contains(tvwallId))
            {
                mAliveTVWall.Remove(tvwallId);

                return true;
            }
            return false;
        }

        /// <summary>
        /// 开始本地录像
        /// </summary>
        /// <param name="pRecordPara">录像参数</param>
        /// <param name="lWndID">窗口ID</param>
        /// <returns>返回0表示成功，其他表示失败。</returns>
        public uint IVS_OCX_StartLocalRecord(string pRecordPara, int lWndID)
        {
            try
            {
                uint iRet = OcxPlayer.IVS_OCX_StartLocalRecord(pRecordPara, lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartLocalRecord result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure is reported as 1, because the result type is unsigned and the doc
                // comment gives 0 for success.
                return 1;
            }
        }

        /// <summary>
        /// 停止本地录像
        /// </summary>
        /// <param name="lWndID">窗口ID</param>
        /// <returns>
        ///1.成功；
        ///2.其他,失  
        /// </returns>
        public int IVS_OCX_StopLocalRecord(int lWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_StopLocalRecord(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopLocalRecord result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// 本地抓拍
        /// </summary>
        /// <param name="ulWinID">窗口ID</param>
        /// <returns>1.成功；2.其他,失败。</returns>
        public int IVS_OCX_LocalSnapshot(int ulWinID)
        {
            try
            {
                // No logging on success; -1 is returned when the call throws or the player is
                // missing.
                return OcxPlayer.IVS_OCX_LocalSnapshot(ulWinID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_GetPanelWndID(int tvwallId, int panelId)
        {
            try
            {
                // The int IDs are cast to uint, so -1 arrives as 4294967295. An empty string marks
                // failure.
                return OcxPlayer.IVS_OCX_GetPaneWndID((uint)tvwallId, (uint)panelId);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_GetPanelWndID Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_SetLocalPTZConfig(string ptzparam)
        {
            try
            {
                // The OCX's unsigned result is cast to int. In an unchecked context, values above
                // int.MaxValue come back negative.
                return (int)OcxPlayer.IVS_OCX_SetLocalPTZConfig(ptzparam);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_SetLocalPTZConfig Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_PtzControl(string pCameraCode, string nvrCode, int lOperateCode, string pControlPara1, string pControlPara2)
        {
            try
            {
                return OcxPlayer.IVS_OCX_PtzControl(pCameraCode, nvrCode, lOperateCode, pControlPara1, pControlPara2);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_PtzControl Error == >>", ex);
                return string.Empty;
            }
        }

        public string IVS_OCX_AddCruiseTrack(string newCruiseTrackInfo)
        {
            try
            {
                return OcxPlayer.IVS_OCX_AddCruiseTrack(newCruiseTrackInfo);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_AddCruiseTrack Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_ShowPaneBar(int wndID, int isVisible)
        {
            try
            {
                // Negative arguments wrap to large unsigned values in the casts.
                return OcxPlayer.IVS_OCX_ShowPaneBar((uint)wndID, (uint)isVisible);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_ShowPaneBar Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_SetPaneEMap(int wndID)
        {
            try
            {
                // The window ID is cast to uint; an empty string marks failure.
                return OcxPlayer.IVS_OCX_SetPaneEMap((uint)wndID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_SetPaneEMap Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_SetWarnState(uint ulWndID, uint ulWarnState, uint ulWarnSeconds)
        {
            try
            {
                // All three values are passed through unchanged; -1 signals an exception.
                return OcxPlayer.IVS_OCX_SetWarnState(ulWndID, ulWarnState, ulWarnSeconds);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_SetWarnState Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_StartVoiceTalkback(string pStartTalkPara, string strCameracode)
        {
            try
            {
                // Returns the OCX's reply string, or an empty string if the call throws.
                return OcxPlayer.IVS_OCX_StartVoiceTalkback(pStartTalkPara, strCameracode);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_StartVoiceTalkback Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_StopVoiceTalkback(uint ulTalkBackhandle)
        {
            try
            {
                // The handle is passed to the OCX unchanged; -1 signals an exception.
                return OcxPlayer.IVS_OCX_StopVoiceTalkback(ulTalkBackhandle);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_StopVoiceTalkback Error == >>", ex);
                return -1;
            }
        }   

        public virtual int IVS_OCX_StartPlatformPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            try
            {
                // The synchronous variant passes pPlaybackParam unchanged, while the async variant
                // below decodes SmuPass first.
                int iRet = OcxPlayer.IVS_OCX_StartPlatformPlayBackTVWall(ulTVWallID, pCameraCode, pPlaybackParam, ulWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartPlatformPlayBackTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }


        //switch to async functionx
        public virtual int IVS_OCX_StartPlatformPlayBackTVWall_Async(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID, uint ulTransID)
        {
            try
            {
                // Uses ReplayPlatParamEntity instead of the real-play entity, with the same
                // substitution of SmuPass by the decoded buffer's address.
                var replayparm = Serializer.DeserializeToEntity<ReplayPlatParamEntity>(pPlaybackParam);

                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(replayparm.SmuPass, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_StartPlatformPlayBackTVWall_Async : IVS_OCX_Aes256CbcDecodeEx2 failed == >>" + ret);
                    return -1;
                }

                replayparm.SmuPass = p.ToString();
                string parsampara = "<Content>" + Serializer.SerializeToXml(replayparm) + "</Content>";

                // The buffer is freed only after this call returns, for the same reason as in the
                // real-play path.
                int iRet = OcxPlayer.IVS_OCX_StartPlatformPlayBackTVWall_Async(ulTVWallID, pCameraCode, parsampara, ulWndID, ulTransID);
                Marshal.FreeHGlobal(p);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartPlatformPlayBackTVWall_Async result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopPlatformPlayBackTVWall_Async(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // The async stop does not log its result; only exceptions are logged.
                int iRet = OcxPlayer.IVS_OCX_StopPlatformPlayBackTVWall_Async(ulTVWallID, ulWndID);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual string IVS_OCX_GetStreamID(uint ulWndID)
        {
            try
            {
                String iRet = OcxPlayer.IVS_OCX_GetStreamID(ulWndID);

                // String.ToString with a format provider returns the string itself. A null reply
                // throws here, and the caller then receives String.Empty.
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetStreamID result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return String.Empty;
            }
        }

        public virtual int IVS_OCX_SetStreamID(uint ulWndID, string pStreamID)
        {
            try
            {
                // The stream ID is passed to the OCX unchanged, and its code or -1 is returned.
                int iRet = OcxPlayer.IVS_OCX_SetStreamID(ulWndID, pStreamID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetStreamID result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_AdjustSpeed4TVWall(int lWndID)
        {
            try
            {
                // Returns the OCX code, or -1 if the call throws.
                int iRet = OcxPlayer.IVS_OCX_AdjustSpeed4TVWall(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_AdjustSpeed4TVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopPlatformPlayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // The synchronous stop, without the decode step or logging.
                int iRet = OcxPlayer.IVS_OCX_StopPlatformPlayBackTVWall(ulTVWallID, ulWndID);

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        #region 备份云回放
        public virtual int IVS_OCX_StartBackupPlayBackTVWall(uint ulTVWallID, string pDomainCode, string pNvrCode, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            try
            {
                // The window ID is cast to int for the OCX, so values above int.MaxValue arrive as
                // negative numbers.
                int iRet = OcxPlayer.IVS_OCX_StartBackupPlayBackTVWall(ulTVWallID, pDomainCode, pNvrCode, pCameraCode,  pPlaybackParam, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StartBackupPlayBackTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopBackuplayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // Same int cast of the window ID as the backup start.
                int iRet = OcxPlayer.IVS_OCX_StopBackuplayBackTVWall(ulTVWallID, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StopBackuplayBackTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }
        #endregion
        #region PU回放业务处理
        public virtual int IVS_OCX_StartPUPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID)
        {
            try
            {
                // The window ID is cast to int. The playback parameters are passed unchanged, with
                // no password substitution.
                int iRet = OcxPlayer.IVS_OCX_StartPUPlayBackTVWall(ulTVWallID, pCameraCode, pPlaybackParam, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StartPUPlayBackTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopPUPlayBackTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // Same cast; -1 on any exception.
                int iRet = OcxPlayer.IVS_OCX_StopPUPlayBackTVWall(ulTVWallID, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StopPUPlayBackTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + @"EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }
        #endregion
        #region 轮询回放
        public virtual int IVS_OCX_StartSyncPlayTVWall(uint ulTVWallID, string pSyncPlayInfo)
        {
            try
            {
                // Passes the sync-play description for the whole wall; there is no per-window
                // argument.
                int iRet = OcxPlayer.IVS_OCX_StartSyncPlayTVWall(ulTVWallID, pSyncPlayInfo);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StartSyncPlayTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }

        public virtual int IVS_OCX_StopSyncPlayTVWall(uint ulTVWallID)
        {
            try
            {
                // Stops sync play for the whole wall identified by ulTVWallID.
                int iRet = OcxPlayer.IVS_OCX_StopSyncPlayTVWall(ulTVWallID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_StopSyncPlayTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }
        #endregion
        public int IVS_OCX_PlayBackPauseTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // The window ID is cast to int for the OCX pause.
                int iRet = OcxPlayer.IVS_OCX_PlayBackPauseTVWall(ulTVWallID, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_PlayBackPauseTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_PlayBackResumeTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // The window ID is cast to int for the OCX resume.
                int iRet = OcxPlayer.IVS_OCX_PlayBackResumeTVWall(ulTVWallID, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_PlayBackResumeTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_PlaybackFrameStepForwardTVWall(uint ulTVWallID, uint ulWndID)
        {
            try
            {
                // The window ID is cast to int for the single-frame step.
                int iRet = OcxPlayer.IVS_OCX_PlaybackFrameStepForwardTVWall(ulTVWallID, (int)ulWndID);

                LogService.Debug(objectid + @"EivsPlayerWindowSubprocessProxy IVS_OCX_PlaybackFrameStepForwardTVWall result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>", ex);
                return -1;
            }
        }      
        public virtual int IVS_OCX_StartPlatformPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_StartPlatformPlayBack(pCameraCode, pPlaybackParam, lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartPlatformPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure returns the parsed StartPlatReplayFaild code rather than -1, so the
                // client receives a CU result code.
                return int.Parse(CuResultCode.StartPlatReplayFaild);
            }
        }

        public virtual int IVS_OCX_StopPlatformPlayBack(int lWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_StopPlatformPlayBack(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopPlatformPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure returns the parsed StopPlatReplayFaild code.
                return int.Parse(CuResultCode.StopPlatReplayFaild);
            }
        }

        public string IVS_OCX_GetPlayBackTime(int lWndID)
        {
            try
            {
                // Returns the OCX's time string as-is.
                string iRet = OcxPlayer.IVS_OCX_GetPlayBackTime(lWndID);

                LogService.Debug(objectid + @"IVS_OCX_GetPlayBackTime result " + iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Throws IVSException instead of returning a value, so the failure reaches the WCF
                // client as a fault.
                throw new IVSException(CuResultCode.GetReplayTimeFaild, "");
            }
        }

        public string IVS_OCX_GetMagnifyState(int lWndID)
        {
            try
            {
                string iRet = OcxPlayer.IVS_OCX_GetMagnifyState(lWndID);

                LogService.Debug(objectid + @"IVS_OCX_GetMagnifyState result " + iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Like IVS_OCX_GetPlayBackTime, it throws IVSException with GetReplayTimeFaild on
                // failure.
                throw new IVSException(CuResultCode.GetReplayTimeFaild, "");
            }
        }

        public int IVS_OCX_SetPlayBackTime(int lWndID, uint ulTime)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_SetPlayBackTime(lWndID, ulTime);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopLocalRecord result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure returns the parsed SetReplayTimeFaild code.
                return int.Parse(CuResultCode.SetReplayTimeFaild);
            }
        }

        public virtual int IVS_OCX_StartDisasterRecoveryPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_StartDisasterRecoveryPlayBack(pCameraCode, pPlaybackParam, lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartDisasterRecoveryPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure returns the parsed StartRestoreReplayFaild code.
                return int.Parse(CuResultCode.StartRestoreReplayFaild);
            }
        }

        public virtual int IVS_OCX_StopDisasterRecoveryPlayBack(int lWndID)
        {
            try
            {
                int iRet = OcxPlayer.IVS_OCX_StopDisasterRecoveryPlayBack(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopDisasterRecoveryPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Failure returns the parsed StopRestoreReplayFaild code.
                return int.Parse(CuResultCode.StopRestoreReplayFaild);
            }
        }

        #region 备份云回放

        public virtual int IVS_OCX_StartBackupPlayBack(string pDomainCode, string pNVRCode, string pCameraCode,
            string pPlaybackParam, int lWndID)
        {
            try
            {
                // No logging on success. Failure returns the parsed StartBackupReplayFaild code.
                return OcxPlayer.IVS_OCX_StartBackupPlayBack(pDomainCode, pNVRCode, pCameraCode,
                        pPlaybackParam, lWndID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_StartBackupPlayBack Error == >>", ex);
                return int.Parse(CuResultCode.StartBackupReplayFaild);
            }
        }

        public virtual int IVS_OCX_StopBackupPlayBack(int lWndID)
        {
            try
            {
                // Failure returns the parsed StopBackupReplayFaild code.
                return OcxPlayer.IVS_OCX_StopBackupPlayBack(lWndID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_StopBackupPlayBack Error == >>", ex);
                return int.Parse(CuResultCode.StopBackupReplayFaild);
            }
        }
        #endregion

        /// <summary>
        /// 校验安全水印
        /// </summary>
        /// <param name="lWndID">解码窗口索引值</param>
        /// <param name="ulVerifyWatermark">0-不校验 1-校验</param>
        /// <returns>
        ///  0-成功  *其他值-失败
        /// </returns>
        public int IVS_OCX_VerifyWatermark(int lWndID, uint ulVerifyWatermark)
        {
            try
            {
                return OcxPlayer.IVS_OCX_VerifyWatermark(lWndID, ulVerifyWatermark);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "IVS_OCX_VerifyWatermark Error == >>", ex);
                // Failure returns the parsed SwitchWatermarkFaild code rather than -1.
                return int.Parse(CuResultCode.SwitchWatermarkFaild);
            }
        }

        public int IVS_OCX_StartLocalPlayBack(int lWndID, string pFileName, string pPlaybackParam)
        {
            try
            {
                // The file name and playback parameters are passed unchanged; failure returns
                // StartLocalReplayFaild.
                return OcxPlayer.IVS_OCX_StartLocalPlayBack(lWndID, pFileName, pPlaybackParam);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StartLocalReplayFaild);
            }
        }

        public int IVS_OCX_StopLocalPlayBack(int lWndID)
        {
            try
            {
                // Failure returns the parsed StopLocalReplayFaild code.
                return OcxPlayer.IVS_OCX_StopLocalPlayBack(lWndID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StopLocalReplayFaild);
            }
        }

        public string IVS_OCX_QueryRecordList(String pUnifiedQuery)
        {
            try
            {
                return OcxPlayer.IVS_OCX_QueryRecordList(pUnifiedQuery);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // Throws IVSException with SearchServerRecordFaild, which the client receives as a
                // fault instead of an empty result.
                throw new IVSException(CuResultCode.SearchServerRecordFaild, "");
            }

        }

        public int IVS_OCX_FullScreenDisplay()
        {
            try
            {
                // Acts on the whole player, not on one window; failure returns
                // EnterFullDisplayFaild.
                int iRet = OcxPlayer.IVS_OCX_FullScreenDisplay();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_FullScreenDisplay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.EnterFullDisplayFaild);
            }
        }

        public int IVS_OCX_NormalScreenDisplay()
        {
            try
            {
                // The counterpart of full-screen display; failure returns EnterNormalDisplayFaild.
                int iRet = OcxPlayer.IVS_OCX_NormalScreenDisplay();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_NormalScreenDisplay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.EnterNormalDisplayFaild);
            }
        }

        public int IVS_OCX_PlayBackPause(int lWndID)
        {
            try
            {
                // Failure returns the parsed PauseReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_PlayBackPause(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_PlayBackPause result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.PauseReplayFaild);
            }
        }

        public int IVS_OCX_PlayBackResume(int lWndID)
        {
            try
            {
                // Failure returns the parsed ResumeReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_PlayBackResume(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_PlayBackResume result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.ResumeReplayFaild);
            }
        }

        public int IVS_OCX_PlaybackFrameStepForward(int lWndID)
        {
            try
            {
                // Failure returns SingleFrameReplayFaild, the same code used by the backward step.
                int iRet = OcxPlayer.IVS_OCX_PlaybackFrameStepForward(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_PlaybackFrameStepForward result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.SingleFrameReplayFaild);
            }
        }

        public int IVS_OCX_PlaybackFrameStepBackward(int lWndID)
        {
            try
            {
                // Shares SingleFrameReplayFaild with the forward step, so the code alone does not
                // show which direction failed.
                int iRet = OcxPlayer.IVS_OCX_PlaybackFrameStepBackward(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_PlaybackFrameStepBackward result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.SingleFrameReplayFaild);
            }
        }

        public int IVS_OCX_SetPlayBackSpeed(int lWndID, float fSpeed)
        {
            try
            {
                // fSpeed is passed unchanged; failure returns SetReplaySpeedFaild.
                int iRet = OcxPlayer.IVS_OCX_SetPlayBackSpeed(lWndID, fSpeed);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetPlayBackSpeed result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.SetReplaySpeedFaild);
            }
        }

        public virtual int IVS_OCX_StartSyncPlay(string pSyncPlayInfo)
        {
            try
            {
                // Failure returns the parsed StartSyncReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_StartSyncPlay(pSyncPlayInfo);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartSyncPlay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StartSyncReplayFaild);
            }
        }

        public virtual int IVS_OCX_StopSyncPlay()
        {
            try
            {
                // Failure returns the parsed StopSyncReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_StopSyncPlay();

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopSyncPlay result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StopSyncReplayFaild);
            }
        }

        public virtual int IVS_OCX_StartPUPlayBack(string pCameraCode, string pPlaybackParam, int lWndID)
        {
            try
            {
                // Failure returns the parsed StartPuReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_StartPUPlayBack(pCameraCode, pPlaybackParam, lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StartPUPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StartPuReplayFaild);
            }

        }

        public virtual int IVS_OCX_StopPUPlayBack(int lWndID)
        {

            try
            {
                // Failure returns the parsed StopPuReplayFaild code.
                int iRet = OcxPlayer.IVS_OCX_StopPUPlayBack(lWndID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_StopPUPlayBack result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.StopPuReplayFaild);
            }
        }

        public int IVS_OCX_SetVolume(int lWndID, uint ulVolumeValue)
        {
            try
            {
                // Failure returns the parsed OcxException code.
                int iRet = OcxPlayer.IVS_OCX_SetVolume(lWndID, ulVolumeValue);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetVolume result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return int.Parse(CuResultCode.OcxException);
            }
        }

        public uint IVS_OCX_GetVolume(int lWndID)
        {
            // Declared outside the try, so the catch can return its own value and the success path
            // returns after the try.
            uint iRet;
            try
            {
                iRet = OcxPlayer.IVS_OCX_GetVolume(lWndID);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetVolume result is " + iRet.ToString(CultureInfo.InvariantCulture));

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                // The failure code is parsed as an unsigned value to match the result type.
                return uint.Parse(CuResultCode.OcxException);
            }
            return iRet;
        }

        public uint IVS_OCX_PlaySound(int lWndID)
        {
            try
            {
                // Failure returns the OcxException code parsed as uint.
                uint iRet = OcxPlayer.IVS_OCX_PlaySound(lWndID);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_PlaySound result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return uint.Parse(CuResultCode.OcxException);
            }
        }

        public uint IVS_OCX_SetTitleBarStatus(uint ulWndID, uint ulStatusType, uint ulShow)
        {
            try
            {
                // All three values are passed through unchanged; failure returns the parsed
                // OcxException code.
                uint iRet = OcxPlayer.IVS_OCX_SetTitleBarStatus(ulWndID, ulStatusType, ulShow);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTitleBarStatus result is " + iRet.ToString(CultureInfo.InvariantCulture));

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return uint.Parse(CuResultCode.OcxException);
            }
        }

        public void IVS_OCX_KeyEventNotice(uint keyctrl, uint key)
        {
            try
            {
                // The call returns nothing; only the stack trace is logged on failure.
                OcxPlayer.IVS_OCX_KeyEventNotice(keyctrl, key);
                LogService.Debug(objectid + "EivsPlayerWindowSubprocessProxy IVS_OCX_KeyEventNotice" + key.ToString(CultureInfo.InvariantCulture));

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>" + ex.StackTrace);
            }
        }

        public void IVS_OCX_SetLanguage(string language)
        {
            try
            {
                // String.ToString with a format provider returns the string itself, so a null
                // language throws here and only the stack trace is logged.
                OcxPlayer.IVS_OCX_SetLanguage(language);
                LogService.Debug(objectid + "EivsPlayerWindowSubprocessProxy IVS_OCX_SetLanguage" + language.ToString(CultureInfo.InvariantCulture));

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>" + ex.StackTrace);
            }
        }

        public int IVS_OCX_SetToolbarButtonStatus(int lWndID, uint ulToolbarBtn, uint ulButtonStatus)
        {
            try
            {
                // All three arguments and the result go into a single log line.
                var ret = OcxPlayer.IVS_OCX_SetToolbarButtonStatus(lWndID, ulToolbarBtn, ulButtonStatus);

                LogService.Debug(objectid + string.Format("EivsPlayerWindowSubprocessProxy IVS_OCX_SetToolbarButtonStatus,{0},{1},{2};Result:{3}",
                    lWndID, ulToolbarBtn, ulButtonStatus, ret));

                return ret;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>" + ex);
                return -1;
            }
        }
        #endregion

        #region Dispose Pattern

        /// <summary>
        /// Runs the teardown and suppresses finalization. Close, CloseWindow and the watchdog all
        /// end up here.
        /// </summary>
        public void Dispose()
        {
            LogService.Debug(objectid + "call dispose method===>>>>");
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Alias that lets callers end the session through Close.
        /// </summary>
        public void Close()
        {
            Dispose();
        }

        /// <summary>
        /// Tears the session down in this order: TV-wall sequence hand-over for long connections,
        /// the shared callback flag, the watchdog, the sequence handler, then OCX cleanup and
        /// closing the form. Only the disposing path does any work, and disposed is set at its end.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposed)
            {
                return;
            }
            if (disposing)
            {
                if (islongconn)
                {
                    LogService.Error("islongconn is true===>>>>");
                    // Both run on the WPF dispatcher; where WPF is missing (Mono) they throw, and
                    // the session is still released below.
                    try
                    {
                        TvWallController.StopAllBrowseOnlySequence();

                        TvWallController.StartAllWaitSequence();
                    }
                    catch (Exception ex)
                    {
                        LogService.Error(objectid + "sequence hand-over failed", ex);
                    }
                }

                if (alwayslive)
                {
                    // Only a session that called SetCallbackcontext clears the shared flag. The
                    // stored IVSSdk.callbackcontext itself is left as it is.
                    OCX.IVSSdk.IsCallBackContextExist = false;
                }

                keeplivetimer.Stop();

                keeplivetimer.Dispose();

                // Detached only when registered, matching RegOnTvWallHandleEvent.
                if (isregtvwallseqhandle)
                {
                    BackGroundWorker.OnTvWallSequenceCallback -= OnTvWallSequenceCallbackHandle;
                }

                LogService.Debug(objectid + "call dispose method stop timer ===>>>>");

                // Without a wrapper the form is not closed here; CloseWindow closes it whether or
                // not a wrapper exists.
                if (_winVideoPlayer != null && _winVideoPlayer.OcxWrapper != null)
                {
                    try
                    {
                        LogService.Debug(objectid + "call dispose method clean up ocx===>>>>");
                        _winVideoPlayer.OcxWrapper.IVS_OCX_Cleanup();
                    }
                    catch (Exception ex)
                    {
                        // Failures in this block go to the console, not to LogService, and the
                        // finally below still closes the form.
                        Console.WriteLine(ex);
                    }
                    finally
                    {
                        try
                        {
                            LogService.Debug(objectid + "call Dispose finally close window ===>>>>");
                            // Close and Dispose run on the current thread here, not through the UI
                            // synchronization context that CloseWindow uses.
                            _winVideoPlayer.Close();
                            _winVideoPlayer.Dispose();
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine(ex);
                        }
                    }
                }
                disposed = true;
            }
        }

        #endregion

        #region OnTvwallCallback
        /// <summary>
        /// Each removal loop runs while CanSendDataToMainProcess is true, that is while any session's
        /// handler is attached; removing this session's handler ends it only when no other session's
        /// is attached. The handler is then added once, and the context is captured if it is still
        /// missing, so sequence events can be relayed.
        /// </summary>
        public void RegOnTvWallHandleEvent()
        {
            // Marks the handler so that Dispose detaches it later.
            isregtvwallseqhandle = true;

            LogService.Debug(objectid + @"BackGroundWorker.OnTvWallSequenceCallback += OnTvWallSequenceCallbackHandle");
            
            while(BackGroundWorker.CanSendDataToMainProcess)
            {
                BackGroundWorker.OnTvWallSequenceCallback -= OnTvWallSequenceCallbackHandle;
            }
            if (callbackcontext == null)
            {
                LogService.Debug(@"callbackcontext == null");

                if (OperationContext.Current != null)
                {
                    LogService.Debug(@"OperationContext.Current  != null");
                    // Filled only if missing, so a context captured earlier by CreateWindow or
                    // KeepAlive is kept.
                    callbackcontext = OperationContext.Current;
                }
            }
            BackGroundWorker.OnTvWallSequenceCallback += OnTvWallSequenceCallbackHandle;

        }

        /// <summary>
        /// Clears the flag so Dispose skips the removal, then runs the same removal loop as
        /// registration without adding the handler again.
        /// </summary>
        public void UnRegOnTvWallHandleEvent()
        {
            isregtvwallseqhandle = false;

            LogService.Debug(objectid + @"BackGroundWorker.OnTvWallSequenceCallback -= OnTvWallSequenceCallbackHandle");

            while (BackGroundWorker.CanSendDataToMainProcess)
            {    
                BackGroundWorker.OnTvWallSequenceCallback -= OnTvWallSequenceCallbackHandle;
            }
        }

        /// <summary>
        /// Sends each sequence event to the client as XML through TvWallSequenceHandle. If no
        /// context was captured, it tries OperationContext.Current on the raising thread; when that
        /// is null too, the event is dropped. Send failures are logged and swallowed.
        /// </summary>
        private void OnTvWallSequenceCallbackHandle(object sender, TvWallSeQuenceEventArgs e)
        {
            LogService.Debug(@"OnTvWallSequenceCallbackHandle begin ===>>>");
            if (callbackcontext == null)
            {
                LogService.Debug(@"callbackcontext == null");
                callbackcontext = OperationContext.Current;
            }
            if (callbackcontext != null)
            {
                try
                {
                    LogService.Debug(@"callbackcontext != null");
                    var callback = callbackcontext.
                        GetCallbackChannel<EIVS.Contract.IOcxPlayerWindowCallback>();

                    callback.TvWallSequenceHandle(Serializer.SerializeToXml(e.SequenceData));
                }
                catch (Exception ex)
                {
                    LogService.Error(objectid + ex);
                }
            }
            LogService.Debug(@"OnTvWallSequenceCallbackHandle end ===>>>");
        }

        /// <summary>
        /// Looks up the controller for the wall, sequence and pane, and advances it. When none is
        /// found nothing happens; exceptions are logged.
        /// </summary>
        public void RunNext(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter RunNext: {0}, {1}, {2}", pTVWallId, pSequenceId, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if(targetSequence != null)
                {
                    targetSequence.RunNext();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Same lookup as RunNext, stepping the found controller backwards.
        /// </summary>
        public void RunPre(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter RunPre: {0}, {1}, {2}", pTVWallId, pSequenceId, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.RunPre();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Unlike RunNext, a missing local controller makes it ask the server to stop the sequence
        /// at that pane.
        /// </summary>
        public void Pause(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter Pause: {0}, {1}, {2}", pTVWallId, pSequenceId, pPaneId);
                
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.Pause();
                }
                else
                {
                    //Stop sequence by server
                    TvWallController.StopSequenceByServer(pTVWallId, pPaneId, pSequenceId);
                    LogService.DebugFormatted("Pause failed, no sequence exist at cell:{0}-{1}", pTVWallId, pPaneId);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// A missing controller makes it start the sequence again at the pane, using
        /// TvWallController.SelectedBrowseType as the browse mode.
        /// </summary>
        public void Resume(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter Resume: {0}, {1}, {2}", pTVWallId, pSequenceId, pPaneId);
                
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.Resume();
                }
                else
                {
                    //Recover source
                    TvWallController.PlaySequenceAtPane(pTVWallId, pSequenceId, pPaneId, TvWallController.SelectedBrowseType);
                    LogService.DebugFormatted("Resume failed, no sequence exist at cell:{0}-{1}", pTVWallId, pPaneId);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Starts the found controller across the wall. There is no fallback when no controller
        /// exists.
        /// </summary>
        public void StartSequenceWall(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter StartSequenceWall: {0}, {1}", pTVWallId, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if(targetSequence != null)
                {
                    targetSequence.StartSequenceWall();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Stops the found controller across the wall. There is no fallback when none exists.
        /// </summary>
        public void StopSequenceWall(int pTVWallId, string pSequenceId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter StopSequenceWall: {0}, {1}", pTVWallId, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.StopSequenceWall();
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Returns 0 when a sequence controller exists at the pane, 1 when none does, and -1 when
        /// the lookup throws. The lookup is given null in place of a sequence id.
        /// </summary>
        public int IsSequenceCell(int pTVWallId, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter IsSequenceCell: {0}, {1}", pTVWallId, pPaneId);

                var targetSequence = TvWallController.GetSelectController(pTVWallId, null, pPaneId);

                if (targetSequence != null)
                {
                    return 0;
                }
                else
                {
                    return 1;
                }

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return -1;
            }
        }

        /// <summary>
        /// Maps browseType to a browse mode and plays the sequence at one pane. Both 2 and any
        /// unknown value, such as 7, give BrowseSSequenceOnly. Returns the controller's result, or
        /// 1 if anything throws.
        /// </summary>
        public int StartManualSequence(int pTVWallId, string pSequenceId, int pPaneId, int browseType)
        {
            int ret;
            try
            {
                LogService.DebugFormatted("Enter StartManualSequence: {0}, {1}, {2}", pTVWallId, pSequenceId, pPaneId);
                // This initial value is always replaced by the switch below.
                TVWallBrowseType enmBrowseType = TVWallBrowseType.BrowseSequence;
                switch (browseType)
                {
                    case 0://播放屏幕模式
                        enmBrowseType = TVWallBrowseType.BrowseShowOnly;
                        break;
                    case 1://屏幕序列轮巡模式
                        enmBrowseType = TVWallBrowseType.BrowseSequence;
                        break;
                    case 2://纯序列模式
                        enmBrowseType = TVWallBrowseType.BrowseSSequenceOnly;
                        break;
                    default:
                        enmBrowseType = TVWallBrowseType.BrowseSSequenceOnly;
                        break;
                }

                //播放序列
                ret = TvWallController.PlaySequenceAtPane(pTVWallId, pSequenceId, pPaneId, enmBrowseType);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                ret = 1; //表示失败
            }

            return ret;
        }

        /// <summary>
        /// Passes true as the second Stop argument. When no controller exists, it only logs.
        /// </summary>
        public void StopManualSequence(int pTVWallId, string pSequenceId, bool pIsStopTVWallPlay, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter StopManualSequence: {0}, {1}, {2}", pTVWallId, pIsStopTVWallPlay, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.Stop(pIsStopTVWallPlay, true);
                }
                else
                {
                    LogService.DebugFormatted("StopManualSequence failed, no sequence exist at cell:{0}-{1}", pTVWallId, pPaneId);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        /// <summary>
        /// Differs from StopManualSequence in passing false as the second Stop argument and, when
        /// no controller exists, asking the server to stop the sequence.
        /// </summary>
        public void StopSequenceWithoutSaveTmpScene(int pTVWallId, string pSequenceId, bool pIsStopTVWallPlay, int pPaneId)
        {
            try
            {
                LogService.DebugFormatted("Enter StopSequenceWithoutSaveTmpScene: {0}, {1}, {2}, {3}", 
                    pTVWallId, pSequenceId, pIsStopTVWallPlay, pPaneId);
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, pPaneId);
                if (targetSequence != null)
                {
                    targetSequence.Stop(pIsStopTVWallPlay, false);
                }
                else
                {
                    //Stop sequence by server
                    TvWallController.StopSequenceByServer(pTVWallId, pPaneId, pSequenceId);
                    LogService.InfoFormatted("StopManualSequence failed, no sequence exist at cell:{0}-{1}", pTVWallId, pPaneId);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void SequencePlanChanged()
        {
            try
            {
                LogService.DebugFormatted("Enter SequencePlanChanged");
                // Reloads the plan list through SequencePlanCommandWrapper; failures are only
                // logged.
                SequencePlanCommandWrapper.UpdatePlanList();
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }


        public void TvWallChanged(int pTVWallId)
        {
            try
            {
                LogService.DebugFormatted("Enter TvWallChanged: {0}", pTVWallId);
                // Passes the changed wall ID to the controller; failures are only logged.
                TvWallController.TvWallChanged(pTVWallId);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void StopAllSequenceByTvWall(int pTVWallId, bool isSaveTmpScene)
        {
            try
            {
                LogService.DebugFormatted("Enter StopAllSequenceByTvWall: {0}, {1}", pTVWallId, isSaveTmpScene);
                // isSaveTmpScene is passed on unchanged to the controller.
                TvWallController.StopAllSequenceByTvWall(pTVWallId, isSaveTmpScene);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void StopSelectSequenceByPanelId(int tvwallId, int panelId, bool isCloseVideo)
        {
            try
            {
                LogService.DebugFormatted("Enter StopSelectSequenceByPanelId: {0}, {1}, {2}",
                    tvwallId, panelId, isCloseVideo);
                // isCloseVideo is passed on unchanged to the controller.
                TvWallController.StopSelectSequenceByPanelId(tvwallId, panelId, isCloseVideo);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void ReportSequenceStatusByTvWallId(int pTVWallId)
        {
            try
            {
                LogService.DebugFormatted("Enter ReportSequenceStatusByTvWallId: {0}", pTVWallId);
                // Asks the controller to report the status of every sequence on the given wall.
                TvWallController.ReportAllSequenceStatusByTvWall(pTVWallId);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void StartSequenceTimer(int pTVWallId, string pSequenceId, int panelId, bool isAllFailed)
        {
            try
            {
                LogService.DebugFormatted("Enter StartSequenceTimer: {0}, {1}, {2}, {3}", 
                    pTVWallId, pSequenceId, panelId, isAllFailed);
                // isAllFailed is handed to StartTimer on the found controller. Nothing happens
                // when no controller exists.
                var targetSequence = TvWallController.GetSelectController(pTVWallId, pSequenceId, panelId);
                if (targetSequence != null)
                {
                    targetSequence.StartTimer(isAllFailed);
                }
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void SwitchCell(int tvwallId, int srcPanelId, int dstPanelId)
        {
            try
            {
                LogService.DebugFormatted("Enter SwitchCell: {0}, {1}, {2}", 
                        tvwallId, srcPanelId, dstPanelId);
                // Swaps what the two panes of the wall show, through the controller.
                TvWallController.SwitchCell(tvwallId, srcPanelId, dstPanelId);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }
        #endregion

        #region 新添加
        public string IVS_OCX_GetGraphicSelected(uint ulWindowID)
        {
            return string.Empty;
        }

        public int IVS_OCX_SetSkin(uint skintype)
        {
            try
            {
                // Applies the skin type through this window's OCX wrapper.
                var ret = OcxPlayer.IVS_OCX_SetSkin(skintype);

                LogService.Debug(objectid + "EivsPlayerWindowSubprocessProxy IVS_OCX_SetSkin " + ret);

                return ret;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "EivsPlayerWindowSubprocessProxy Error == >>" + ex.StackTrace);
                return -1;
            }
        }
        #endregion

        #region 被动序列

        public void SetLiveStatus(string cellID, bool isPlay, bool isVideo)
        {
            try
            {
                // Records the live playing and video state of a cell, keyed by its string ID.
                TvWallController.SetLiveStatus(cellID, isPlay, isVideo);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public bool GetLiveStatus(string cellID)
        {
            try
            {
                // False is also the failure value, so an exception looks the same as a cell that
                // is not live.
                return TvWallController.GetLiveStatus(cellID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return false;
            }
        }

        public void SetReplayStatus(string cellID, bool isPlay, bool isVideo)
        {
            try
            {
                // Records the replay playing and video state of a cell, keyed by its string ID.
                TvWallController.SetReplayStatus(cellID, isPlay, isVideo);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public bool GetReplayStatus(string cellID)
        {
            try
            {
                // As with GetLiveStatus, an exception comes back as false.
                return TvWallController.GetReplayStatus(cellID);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return false;
            }
        }

        public bool IsSequenceRunning(string sequenceId)
        {
            try
            {
                // An exception comes back as false, the same as a sequence that is not running.
                return TvWallController.IsSequenceRunning(sequenceId);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                return false;
            }
        }
        #endregion

        #region 响应消息
        /// <summary>
        /// Starts the device-list refresh on a background task and returns at once. Exceptions
        /// thrown inside the task are not caught by this try, which only covers starting the task.
        /// </summary>
        public void RefreshDeviceTree(int devicetype, int videoCount)
        {
            try
            {
                Task.Factory.StartNew(() =>
                {
                    LogService.Debug("Start Refresh Device List in subprocess" + videoCount + " " + videoCount);
                    int startIndex = 1;
                    int endIndex = 1000;
                    // Requests the list in blocks of 1000. For a videoCount of 2500 the calls
                    // cover 1 to 1000, 1001 to 2000 and 2001 to 2500, and the loop then stops at
                    // 3001. A videoCount of 0 makes no calls.
                    while (startIndex <= videoCount)
                    {
                        endIndex = endIndex > videoCount ? videoCount : endIndex;
                        IVSSdk.ThreadOcxInstance.IVS_OCX_GetDeviceList((uint)devicetype, (uint)startIndex, (uint)endIndex);
                        startIndex += 1000;
                        endIndex += 1000;
                    }
                    LogService.Debug("End Refresh Device List in subprocess");
                });
            
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void RefreshDomain()
        {
            try
            {
                LogService.Debug("Start Refresh Domain in subprocess");
                // Runs synchronously on the shared SDK instance, so the caller waits for the
                // domain-route request.
                IVSSdk.OcxInstance.IVS_OCX_GetDomainRoute();
                LogService.Debug("End Refresh Domain in subprocess");
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }

        public void RefreshExDomain(string requestMsg)
        {
            try
            {
                LogService.Debug("Start Refresh ExDomain List in subprocess " + requestMsg);
                // The request message is passed to the shared SDK unchanged.
                IVSSdk.OcxInstance.IVS_OCX_GetExDomainList(requestMsg);
                LogService.Debug("End Refresh ExDomain List in subprocess");
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
            }
        }
        #endregion

        public int GetCurrentThreadId()
        {
            // There is no try here, so a call made before CreateWindow throws to the client.
            return _winVideoPlayer.CurrentThreadId;
        }

        public bool QueryWndIsAlarm(int pTVWallId, int pPanelId)
        {
            // Passes this instance's hash code, as text, as the first argument together with the
            // wall and pane.
            return TvWallController.QueryWndIsAlarm(GetHashCode().ToString() , pTVWallId, pPanelId);
        }

        public bool QueryWndIsUsing(int pTVWallId, int pPanelId)
        {
            // Uses the same hash-code key as QueryWndIsAlarm.
            return TvWallController.QueryWndIsUsing(GetHashCode().ToString() , pTVWallId, pPanelId);
        }

        public int IVS_OCX_EnableExchangePane(uint uStatus)
        {
            try
            {
                // The OCX result is not read, so 0 is returned unless the call throws.
                OcxPlayer.IVS_OCX_EnableExchangePane(uStatus);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_EnableExchangePane result is ");
                return 0;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        /// <summary>
        /// Set by LongConnection and never cleared. When true, Dispose hands TV-wall sequences over
        /// as this session ends.
        /// </summary>
        private bool islongconn;
        public bool LongConnection()
        {
            // Always returns true.
            islongconn = true;
            return islongconn;
        }

        public void RestoreSequences()
        {
            try
            {
                // Restores TV-wall sequences through the controller; failures are only logged.
                TvWallController.RestoreSequences();
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_EnableExchangePane result is ");
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
            }
        }

        /// <summary>
        /// modify tvwall pane layout
        /// </summary>
        /// <param name="pTVWall"></param>
        /// <returns></returns>
        public int IVS_OCX_ModifyTVWallLayout(string pTVWall)
        {
            try
            {
                // Passes the layout text to the controller and returns its result, or -1 on an
                // exception.
                int iRet = TvWallController.ModifyTvWallLayout(pTVWall);
                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_EnableExchangePane result is ");

                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetTVWallTempScenario(string pScenarioXml)
        {
            try
            {
                // The controller's result is only logged; the caller gets 0 whenever no exception
                // occurs.
                int iRet = TvWallController.SetTVWallTempScenario(pScenarioXml);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_SetTVWallTempScenario result is " + iRet);

                return 0;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }
       

        public string IVS_OCX_GetTVWallTempScenario(uint pScenarioID)
        {
            try
            {
                // Returns the controller's scenario text, or an empty string on an exception.
                string iRet = TvWallController.GetTVWallTempScenario(pScenarioID);

                LogService.Debug(objectid + @"PlayerWindowService IVS_OCX_GetTVWallTempScenario result is " + iRet);
                return iRet;

            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_StartRealPlay_Async(string pMediaPara, string pCameraCode, int lWndID, uint lTransID)
        {
            // Same OCX call as IVS_OCX_StartRealPlay, but the transaction id is already a uint.
            // The token from DebugEnter is passed to DebugLeave so the two log lines are paired.
            var start = LogService.DebugEnter(pMediaPara, pCameraCode, lWndID, lTransID);
            try
            {
                var ret = OcxPlayer.IVS_OCX_StartRealPlay_Async(pMediaPara, pCameraCode, lWndID, lTransID);
                LogService.DebugLeave(start, ret);
                return ret;
            }
            catch (Exception ex)
            {
                LogService.DebugLeave(start, ex);
                return -1;
            }
        }

        public int IVS_OCX_StopRealPlay_Async(int wndId)
        {
            var start = LogService.DebugEnter(wndId);
            try
            {
                // Same async stop as IVS_OCX_StopRealPlay, logged through the enter/leave pair.
                var ret = OcxPlayer.IVS_OCX_StopRealPlay_Async(wndId);
                LogService.DebugLeave(start, ret);
                return ret;
            }
            catch (Exception ex)
            {
                LogService.DebugLeave(start, ex);
                return -1;
            }
        }

        public int IVS_OCX_GetTVWallAbility(string pDecoderID)
        {
            try
            {
                // Queries the shared SDK for a decoder's ability; -1 on an exception.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_GetTVWallAbility(pDecoderID);

                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_GetTVWallAbility result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_GetTVWallPortConfig(string pDecoderID)
        {
            try
            {
                // Same shared-SDK pattern as the ability query.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_GetTVWallPortConfig(pDecoderID);

                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_GetTVWallPortConfig result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetTVWallPortConfig(string pDecoderID)
        {
            try
            {
                // Although named for a set operation, it passes only the decoder ID through.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_SetTVWallPortConfig(pDecoderID);

                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_SetTVWallPortConfig result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_ValidateDecoder(string decoderIP, string userName, string pwd, int port, string vendor)
        {
            try
            {
                // The decoded password goes into an unmanaged buffer. An empty string is passed in
                // the password position and the buffer's address text as the last argument, and
                // the buffer is freed after the call.
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);

                var ret = OCX.IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(pwd, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_ValidateDecoder : Aes256CbcDecodeEx2 failed ==>>" + ret);
                    return -1;
                }

                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_ValidateDecoder(decoderIP, userName, "", port, vendor, p.ToString());

                Marshal.FreeHGlobal(p);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_ValidateDecoder result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public string IVS_OCX_AddDecoder(string reqXml)
        {
            try
            {
                // Decodes LoginPassword into the buffer and substitutes its address text before
                // serializing. It returns an empty string if the decode fails or anything throws.
                var decoder = Serializer.DeserializeToEntity<DecoderEntity>(reqXml);
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(decoder.LoginPassword, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if(ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_AddDecoder : Aes256CbcDecodeEx2 failed ==>>" + ret);
                    return string.Empty;
                }
                decoder.LoginPassword = p.ToString();
                string modifyxml = "<Content>" + Serializer.SerializeToXml(decoder) + "</Content>";

                var iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_AddDecoder(modifyxml);
                Marshal.FreeHGlobal(p);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_AddDecoder result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return string.Empty;
            }
        }

        public int IVS_OCX_ModifyDecoder(string reqXml)
        {
            try
            {
                // Same substitution as IVS_OCX_AddDecoder, returning -1 instead of an empty string
                // on failure.
                var decoder = Serializer.DeserializeToEntity<DecoderEntity>(reqXml);
                IntPtr p = Marshal.AllocHGlobal(BuffSize128);
                var ret = IVSSdk.OcxInstance.IVS_OCX_Aes256CbcDecodeEx2(decoder.LoginPassword, BackGroundWorker.KmcKey, (ulong)(long)p, BuffSize128);
                if (ret != 0)
                {
                    Marshal.FreeHGlobal(p);
                    LogService.Error("IVS_OCX_ModifyDecoder : Aes256CbcDecodeEx2 failed ==>>" + ret);
                    return -1;
                }
                decoder.LoginPassword = p.ToString();
                string modifyxml = "<Content>" + Serializer.SerializeToXml(decoder) + "</Content>";

                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_ModifyDecoder(modifyxml);
                Marshal.FreeHGlobal(p);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_ModifyDecoder result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_ModifyDecoder Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_ChangePlayerLogo(string fileName, int currentSkinValue)
        {
            try
            {
                // The file name and skin value go to the shared SDK unchanged.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_ChangePlayerLogo(fileName, currentSkinValue);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_ChangePlayerLogo result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService IVS_OCX_ChangePlayerLogo Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_DeleteDecoder(string code)
        {
            try
            {
                // Deletes the decoder with the given code through the shared SDK; -1 on an
                // exception.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_DeleteDecoder(code);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_DeleteDecoder result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return -1;
            }
        }

        public int IVS_OCX_SetPolygonGraphicsByPercent(uint ulWindowID, string pGraphicsXml)
        {
            try
            {
                // The log line is written after the call and uses the Enter label of the
                // non-polygon method.
                int iRet = OcxPlayer.IVS_OCX_SetPolygonGraphicsByPercent(ulWindowID, pGraphicsXml);

                LogService.DebugFormatted("Enter IVS_OCX_SetGraphicsByPercent:{0},{1},", ulWindowID, pGraphicsXml);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error("IVS_OCX_SetGraphicsByPercent Error == >>" + ex.StackTrace);
                return -1;
            }
        }

        public string IVS_OCX_GetPolygonGraphicsByPercent(uint ulWindowID)
        {
            try
            {
                // Returns the OCX's graphics text, or an empty string on an exception.
                string iRet = OcxPlayer.IVS_OCX_GetPolygonGraphicsByPercent(ulWindowID);

                LogService.DebugFormatted("Enter IVS_OCX_GetPolygonGraphicsByPercent:{0}", ulWindowID);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error("IVS_OCX_GetPolygonGraphicsByPercent Error == >>" + ex.StackTrace);
                return string.Empty;
            }
        }

        public string IVS_OCX_GetDecoderInfo(string decoderID)
        {
            try
            {
                // Returns the SDK's decoder text, or an empty string on an exception.
                string iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_GetDecoderInfo(decoderID);
                LogService.DebugFormatted(@"PlayerWindowService IVS_OCX_GetDecoderInfo result is ", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + "PlayerWindowService Error == >>", ex);
                return string.Empty;
            }
        }

        #region byte
        public string IVS_OCX_TvuSwitchScreen(string reqXml)
        {
            try
            {
                LogService.DebugFormatted("Enter IVS_OCX_TvuSwitchScreen:{0},", reqXml);
                // The request and the reply are both logged; an empty string marks a failure.
                string iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_TvuSwitchScreen(reqXml);
                LogService.DebugFormatted("Leave IVS_OCX_TvuSwitchScreen:{0}", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return string.Empty;
            }
        }

        public string IVS_OCX_TvuGetSwitchScreenNum(string reqXml)
        {
            try
            {
                LogService.DebugFormatted("Enter IVS_OCX_TvuGetSwitchScreenNum:{0},", reqXml);
                // Same pattern as IVS_OCX_TvuSwitchScreen on the shared SDK.
                string iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_TvuGetSwitchScreenNum(reqXml);
                LogService.DebugFormatted("Leave IVS_OCX_TvuGetSwitchScreenNum:{0}", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return string.Empty;
            }

        }
        #endregion

        #region http提供的机顶盒接口

        public void Shutdown()
        {
            // There is no try here, so an exception from StopAll reaches the client as a fault.
            TvWallController.StopAll();
        }

        /// <summary>
        /// Uses the same browseType mapping as StartManualSequence, but plays on every pane in
        /// selectedPanes. Returns the controller's result, or 1 if anything throws.
        /// </summary>
        public int StartSequenceAtPanes(int pTVWallId, string pSequenceId, int[] selectedPanes, int browseType)
        {
            int ret;
            try
            {
                LogService.DebugFormatted("Enter StartManualSequence: {0}, {1}, {2}", pTVWallId, pSequenceId, selectedPanes);
                TVWallBrowseType enmBrowseType = TVWallBrowseType.BrowseSequence;
                switch (browseType)
                {
                    case 0://播放屏幕模式
                        enmBrowseType = TVWallBrowseType.BrowseShowOnly;
                        break;
                    case 1://屏幕序列轮巡模式
                        enmBrowseType = TVWallBrowseType.BrowseSequence;
                        break;
                    case 2://纯序列模式
                        enmBrowseType = TVWallBrowseType.BrowseSSequenceOnly;
                        break;
                    default:
                        enmBrowseType = TVWallBrowseType.BrowseSSequenceOnly;
                        break;
                }

                //播放序列
                ret = TvWallController.PlaySequenceAtPanes(pTVWallId, pSequenceId, selectedPanes, enmBrowseType);
            }
            catch (Exception ex)
            {
                LogService.Error(objectid + ex);
                ret = 1; //表示失败
            }

            return ret;
        }

        public void SetLogLevel(string logLevel)
        {
            // Runs outside the try, so a failure here is not caught. Only the exact,
            // case-sensitive text ALL selects IVS_LOG_DEBUG for the SDK; anything else, including
            // all, selects IVS_LOG_INFO.
            LogService.SetLogLevel(logLevel);
            try
            {
                var loglevel = string.Equals(logLevel, "ALL") ? (uint)IVS_LOG_LEVEL.IVS_LOG_DEBUG : (uint)IVS_LOG_LEVEL.IVS_LOG_INFO;
                LogService.Info("IVS_OCX_SetLogLevel:SubProgressSTART");
                IVSSdk.OcxInstance.IVS_OCX_SetLogLevel(loglevel);
                LogService.Info("IVS_OCX_SetLogLevel:SubProgressEND");

            }
            catch (Exception ex)
            {
                LogService.Error(ex);
            }
        }

        public void SetAlarmParam(string alarmLocalConfig)
        {
            // Passes the local alarm configuration to CommonAlarmBusiness; there is no try.
            CommonAlarmBusiness.SetAlarmParam(alarmLocalConfig);
        }

        public int IVS_OCX_SetProgressionTransmit(bool progressionTransmit, string domainCode)
        {
            try
            {
                LogService.InfoFormatted("Enter IVS_OCX_SetProgressionTransmit:{0},{1}", progressionTransmit, domainCode);
                // Passes both values to the shared SDK; -1 on an exception.
                int iRet = OCX.IVSSdk.OcxInstance.IVS_OCX_SetProgressionTransmit(progressionTransmit, domainCode);
                LogService.InfoFormatted("Leave IVS_OCX_SetProgressionTransmit:{0}", iRet);
                return iRet;
            }
            catch (Exception ex)
            {
                LogService.Error(ex);
                return -1;
            }
        }

        public void RefreshLocalConfig()
        {
            // Refreshes the local network configuration through the common business layer; there
            // is no try.
            CommonBusiness.Common.CommonBusinesses.RefreshLocalNetworkConfig();
        }

        #endregion
    }

}
