// STAND-IN: the video player ActiveX control (IVS_OCXPlayer, as aximp wraps it) and, through
// stubs/Platform.cs, the video platform, decoders and TV walls behind it. The real control and
// platform cannot be had here; this replacement is written from the program's calls only.
// Platform state is process-wide (Platform); windows and display settings belong to each control.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;

namespace AxIVS_OCXPlayer
{
    public delegate void _DIVS_OCXPlayerEvents_IVS_OCX_EventEventHandler(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent e);

    public delegate void _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEventHandler(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent e);

    public delegate void _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEventHandler(object sender, _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent e);

    public class _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent
    {
        public int lEventType;
        public string pEventContent;

        public _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent(int lEventType, string pEventContent)
        {
            this.lEventType = lEventType;
            this.pEventContent = pEventContent;
        }
    }

    public class _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent
    {
        public int lEventType;
        public string pEventContent;

        public _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent(int lEventType, string pEventContent)
        {
            this.lEventType = lEventType;
            this.pEventContent = pEventContent;
        }
    }

    public class _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent
    {
        public string pTVWallMsg;

        public _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent(string pTVWallMsg)
        {
            this.pTVWallMsg = pTVWallMsg;
        }
    }

    /// <summary>
    /// This class derives from Control, unlike an aximp wrapper, which derives from AxHost and
    /// hosts the ActiveX control. Such a wrapper throws AxHost.InvalidActiveXStateException when a
    /// method is called before the control is created. This stub has no such check and answers its
    /// methods from its own fields and the shared Platform state.
    /// </summary>
    public class AxIVS_OCXPlayer : Control
    {
        public const int IVS_FAIL = 1, IVS_PARA_INVALID = 2, IVS_NOT_LOGIN = 3, IVS_NOT_INIT = 4, IVS_WND_INVALID = 5,
            IVS_NOT_PLAYING = 6, IVS_ALREADY_PLAYING = 7, IVS_CAMERA_NOT_EXIST = 8, IVS_TVWALL_NOT_EXIST = 9,
            IVS_DECODER_NOT_EXIST = 10, IVS_NO_RECORD = 11, IVS_PASSWORD_ERROR = 12, IVS_USER_NOT_EXIST = 13,
            IVS_PLATFORM_ADDRESS_ERROR = 14, IVS_CAMERA_OFFLINE = 15, IVS_NO_DECODER_CHANNEL = 16, IVS_DECODER_EXIST = 17,
            IVS_DECRYPT_FAIL = 18, IVS_FILE_NOT_EXIST = 19;

        public const int IVS_EVENT_REALPLAY_RESULT = 10001, IVS_EVENT_DEVICE_LIST = 10002, IVS_EVENT_DOMAIN_ROUTE = 10003,
            IVS_EVENT_EX_DOMAIN_LIST = 10004, IVS_EVENT_ACTIVE_WND_CHANGED = 10057;

        const string StartReal = "IVS_OCX_MSG_START_REALPLAY_TVWALL", StopReal = "IVS_OCX_MSG_STOP_REALPLAY_TVWALL",
            StartBack = "IVS_OCX_MSG_START_PLAYBACK_TVWALL", StopBack = "IVS_OCX_MSG_STOP_PLAYBACK_TVWALL";

        public event _DIVS_OCXPlayerEvents_IVS_OCX_EventEventHandler IVS_OCX_Event;

        public event _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEventHandler IVS_OCX_Windows_Event;

        public event _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEventHandler IVS_OCX_OnTVWall;

        // ---- state of this control (guarded by Platform.L like the platform) ----
        readonly W[] wnds = new W[65];
        readonly Dictionary<string, string> cs = new Dictionary<string, string>();
        uint layout = 1, active = 1;

        static object L => Platform.L;
        static bool LoggedIn => Platform.User != null;
        W Win(long n) => wnds[n] ?? (wnds[n] = new W());

        // Control keys: Layout, ActiveWnd, DisplayScale, TitleBar, ShowTitleBar, ShowToolBar,
        // Toolbar, GPU, Skin, Language, ExchangePane, FullScreen, Key, Refresh, CameraSwitchWnd,
        // CameraSwitchStyle, TVWallLayout, LocalPTZConfig, Logo, LogoSkin. wnd > 0: see W.Get.
        internal string Get(string k, uint wnd)
        {
            if (wnd > 0) return wnd < wnds.Length ? Win(wnd).Get(k) : null;
            if (k == "Layout") return layout.ToString(Platform.Inv);
            if (k == "ActiveWnd") return active.ToString(Platform.Inv);
            return cs.TryGetValue(k, out var v) ? v : null;
        }

        // ---- helpers ----
        static string R(int code, params object[] content) =>
            new XElement("Content", new XElement("ResultCode", code), content).ToString(SaveOptions.DisableFormatting);
        static XElement E(string name, object value) => new XElement(name, value);
        static string Str(object v) => v is bool b ? (b ? "1" : "0") : Convert.ToString(v, Platform.Inv);
        static long N(string s) => long.TryParse(s, out var n) ? n : -1;
        static bool Offline(XElement cam) => (string)cam.Element("Status") == "0";
        static bool IsTvu(XElement wall) => (bool?)wall.Element("IsTvu") == true;

        // Checks login (if asked), the window id against the layout (5) and that something plays there (6).
        int Chk(long wnd, out W x, bool login = false, bool play = false)
        {
            x = null;
            if (login && !LoggedIn) return IVS_NOT_LOGIN;
            if (wnd < 1 || wnd > layout) return IVS_WND_INVALID;
            x = Win(wnd);
            return play && x.Kind == null ? IVS_NOT_PLAYING : 0;
        }

        int On(long wnd, Func<W, int> f, bool login = false, bool play = false)
        {
            lock (L) { int r = Chk(wnd, out var x, login, play); return r != 0 ? r : f(x); }
        }

        string OnS(long wnd, Func<W, string> f, bool play = true)
        {
            lock (L) { int r = Chk(wnd, out var x, false, play); return r != 0 ? R(r) : f(x); }
        }

        int Put(long wnd, string key, object v, bool play = false) => On(wnd, x => { x.S[key] = Str(v); return 0; }, false, play);

        int Put(string key, object v) { lock (L) cs[key] = Str(v); return 0; }

        int QI(Func<int> f) { lock (L) return LoggedIn ? f() : IVS_NOT_LOGIN; }

        string QS(Func<string> f) { lock (L) return LoggedIn ? f() : R(IVS_NOT_LOGIN); }

        void Raise(int type, string xml) => IVS_OCX_Event?.Invoke(this, new _DIVS_OCXPlayerEvents_IVS_OCX_EventEvent(type, xml));

        void Tv(IEnumerable<string> msgs)
        {
            foreach (var m in msgs) IVS_OCX_OnTVWall?.Invoke(this, new _DIVS_OCXPlayerEvents_IVS_OCX_OnTVWallEvent(m));
        }

        static string TvMsg(string type, int res, uint wall, long wnd, string cam, uint trans) =>
            new XElement("Content", E("MsgType", type), E("ResultCode", res), new XElement("StartResult", E("TVWallID", wall),
                E("WndID", wnd), E("CameraCode", cam), E("TransID", trans))).ToString(SaveOptions.DisableFormatting);

        // Platform results go to the control IVS_OCX_Init was last called on (login 3, no such control 4, body null 2).
        int ToInit(int type, Func<string> body)
        {
            AxIVS_OCXPlayer to; string xml;
            lock (L)
            {
                if (!LoggedIn) return IVS_NOT_LOGIN;
                if ((to = Platform.Receiver) == null) return IVS_NOT_INIT;
                if ((xml = body()) == null) return IVS_PARA_INVALID;
            }
            to.Raise(type, xml);
            return 0;
        }

        // A playback in a local window: login, window, camera (8), extra check, span and record (2/11), online (15).
        int Back(string kind, string cam, string param, int wnd, Func<XElement, int> extra = null)
        {
            lock (L)
            {
                int r = Chk(wnd, out var x, true);
                var c = Platform.Cam(cam);
                if (r == 0 && c == null) r = IVS_CAMERA_NOT_EXIST;
                if (r == 0 && extra != null) r = extra(c);
                DateTime s = default(DateTime), e = s;
                if (r == 0) r = Platform.Span(c, Platform.Xml(param), out s, out e);
                if (r == 0 && Offline(c)) r = IVS_CAMERA_OFFLINE;
                if (r == 0) x.Play(kind, cam, s, e);
                return r;
            }
        }

        int StopKind(int wnd, string kind) => On(wnd, x => x.Kind == kind ? x.Stop() : IVS_NOT_PLAYING);

        // The plays a SyncPlayInfoList asks for, each checked (window via chk, camera 8, span 2/11); empty list 2.
        static int Sync(string xml, Func<long, int> chk, List<(long wnd, XElement cam, DateTime s, DateTime e)> plays)
        {
            var items = Platform.Xml(xml)?.DescendantsAndSelf("SyncPlayInfo").ToList();
            if (items == null || items.Count == 0) return IVS_PARA_INVALID;
            foreach (var i in items)
            {
                long wnd = N(Platform.V(i, "WndID"));
                int r = chk(wnd);
                var c = Platform.Cam(Platform.V(i, "CameraCode"));
                if (r == 0 && c == null) r = IVS_CAMERA_NOT_EXIST;
                DateTime s = default(DateTime), e = s;
                if (r == 0) r = Platform.Span(c, i, out s, out e);
                if (r != 0) return r;
                plays.Add((wnd, c, s, e));
            }
            return 0;
        }

        // A wall pane: login (3), wall (9), window of the wall (5), for a start its decoder channel (16).
        static int WallChk(uint wall, long wnd, bool start, out XElement tw)
        {
            if (!LoggedIn) { tw = null; return IVS_NOT_LOGIN; }
            if ((tw = Platform.Wall(wall)) == null) return IVS_TVWALL_NOT_EXIST;
            var ws = Platform.Wnds(tw);
            if (wnd < 1 || wnd > ws.Count) return IVS_WND_INVALID;
            return start && ws[(int)wnd - 1].chan == null ? IVS_NO_DECODER_CHANNEL : 0;
        }

        static W Pane(uint wall, long wnd)
        {
            long k = Platform.Key(wall, wnd);
            return Platform.Panes.TryGetValue(k, out var p) ? p : (Platform.Panes[k] = new W());
        }

        // Starts kind on a wall pane after the checks (and SmuPass, 12; for playbacks the span, 2/11).
        // Returns 0 and reports the result (15 for an offline camera, which does not play) by IVS_OCX_OnTVWall.
        int WallStart(uint wall, long wnd, string cam, string param, uint trans, string kind,
            Func<XElement, int> extra = null, List<string> cams = null)
        {
            string msg;
            lock (L)
            {
                int r = WallChk(wall, wnd, true, out var tw);
                var c = Platform.Cam(cam);
                var p = Platform.Xml(param);
                if (r == 0 && c == null) r = IVS_CAMERA_NOT_EXIST;
                if (r == 0 && extra != null) r = extra(tw);
                string smu = Platform.V(p, "SmuPass");
                if (r == 0 && !string.IsNullOrEmpty(smu) && Platform.ReadAddr(smu) != Platform.Smu) r = IVS_PASSWORD_ERROR;
                bool back = W.IsBack(kind);
                DateTime s = default(DateTime), e = s;
                if (r == 0 && back) r = Platform.Span(c, p, out s, out e);
                if (r != 0) return r;
                var x = Pane(wall, wnd);
                int res = Offline(c) ? IVS_CAMERA_OFFLINE : 0;
                x.Stop();
                if (res == 0) { x.Play(kind, cam, s, e, trans); x.Owner = this; x.Cams = cams; }
                msg = TvMsg(back ? StartBack : StartReal, res, wall, wnd, cam, trans);
            }
            Tv(new[] { msg });
            return 0;
        }

        int WallStop(uint wall, long wnd, Func<XElement, int> extra, params string[] kinds)
        {
            string msg;
            lock (L)
            {
                int r = WallChk(wall, wnd, false, out var tw);
                if (r == 0 && extra != null) r = extra(tw);
                if (r != 0) return r;
                var x = Pane(wall, wnd);
                if (!kinds.Contains(x.Kind)) return IVS_NOT_PLAYING;
                msg = TvMsg(x.Back ? StopBack : StopReal, 0, wall, wnd, x.Cam, x.Trans);
                x.Stop();
            }
            Tv(new[] { msg });
            return 0;
        }

        static int WallOn(uint wall, long wnd, Func<W, int> f)
        {
            lock (L) { int r = WallChk(wall, wnd, false, out _); return r != 0 ? r : f(Pane(wall, wnd)); }
        }

        static int TvuOnly(XElement tw) => IsTvu(tw) ? 0 : IVS_PARA_INVALID;

        static int SameStore(XElement c, string domain, string nvr) =>
            (string)c.Element("DomainCode") == domain && (string)c.Element("NvrCode") == nvr ? 0 : IVS_PARA_INVALID;

        // ---- login, init, passwords ----
        public string IVS_OCX_Login(string pUserName, string pPassword, string pIP, uint ulPort, int lClientType) =>
            Login(pUserName, pIP, ulPort, u => Pwd(u) == pPassword ? 0 : IVS_PASSWORD_ERROR);

        // The user must belong to pDomainName; userType 1 needs no password (Windows session), 2 a matching one.
        public string IVS_OCX_WinUserLogin(string pUserName, string pPassword, string pIP, uint ulPort, string pDomainName, uint ulUserType, int lClientType) =>
            Login(pUserName, pIP, ulPort, u => !string.Equals((string)u.Element("DomainName"), pDomainName, StringComparison.OrdinalIgnoreCase)
                ? IVS_USER_NOT_EXIST : ulUserType == 1 ? 0 : ulUserType != 2 ? IVS_PARA_INVALID : Pwd(u) == pPassword ? 0 : IVS_PASSWORD_ERROR);

        static string Pwd(XElement u) => (string)(u.Element("Password") ?? u.Element("LoginPassword"));

        static string Login(string user, string ip, uint port, Func<XElement, int> check)
        {
            lock (L)
            {
                var a = Platform.Root.Element("Address");
                if (ip != (string)a?.Element("IP") || port.ToString(Platform.Inv) != (string)a.Element("Port")) return R(IVS_PLATFORM_ADDRESS_ERROR);
                var u = Platform.Find("UserList", "User", "LoginName", user);
                int r = u == null ? IVS_USER_NOT_EXIST : check(u);
                if (r == 0) Platform.User = user;
                return R(r);
            }
        }

        public int IVS_OCX_Logout() { lock (L) { if (!LoggedIn) return IVS_NOT_LOGIN; Platform.User = null; return 0; } }

        public int IVS_OCX_Init() { lock (L) Platform.Receiver = this; return 0; }

        // Stops what this control plays (its windows and the wall panes it started); no longer the Init receiver.
        public int IVS_OCX_Cleanup()
        {
            lock (L)
            {
                foreach (var w in wnds) w?.Stop();
                foreach (var p in Platform.Panes.Values.Where(p => p.Owner == this)) p.Stop();
                if (Platform.Receiver == this) Platform.Receiver = null;
            }
            return 0;
        }

        public string IVS_OCX_Aes256CbcDecodeEx(string pCipher, string pKey) => Platform.Decrypt(pCipher, pKey) ?? "";

        // Writes the plain text, UTF-8 and NUL-terminated, at the address → 0; 18 on failure or when it does not fit; 2 for address 0.
        public int IVS_OCX_Aes256CbcDecodeEx2(string pCipher, string pKey, ulong ullPlainBuffer, int lBufferSize)
        {
            if (ullPlainBuffer == 0) return IVS_PARA_INVALID;
            string plain = Platform.Decrypt(pCipher, pKey);
            if (plain == null) return IVS_DECRYPT_FAIL;
            byte[] b = System.Text.Encoding.UTF8.GetBytes(plain + "\0");
            if (b.Length > lBufferSize) return IVS_DECRYPT_FAIL;
            System.Runtime.InteropServices.Marshal.Copy(b, 0, new IntPtr((long)ullPlainBuffer), b.Length);
            return 0;
        }

        // ---- display settings of the control ----
        public int IVS_OCX_SetDisplayScale(int lDisplayScale) => lDisplayScale < 0 || lDisplayScale > 2 ? IVS_PARA_INVALID : Put("DisplayScale", lDisplayScale);

        public int IVS_OCX_SetTitlebar(int lShow) => lShow < 0 || lShow > 2 ? IVS_PARA_INVALID : Put("TitleBar", lShow);

        public int IVS_OCX_ShowTitlebar(bool bShow) => Put("ShowTitleBar", bShow);

        public int IVS_OCX_ShowToolbar(bool bShow) => Put("ShowToolBar", bShow);

        public int IVS_OCX_SetToolbar(uint ulToolbarFlag) => Put("Toolbar", ulToolbarFlag);

        public int IVS_OCX_EnableGPU(int bEnable) => bEnable < 0 || bEnable > 1 ? IVS_PARA_INVALID : Put("GPU", bEnable);

        public int IVS_OCX_SetSkin(uint ulSkinType) => Put("Skin", ulSkinType);

        public void IVS_OCX_SetLanguage(string pLanguage) => Put("Language", pLanguage);

        public void IVS_OCX_EnableExchangePane(uint ulStatus) => Put("ExchangePane", ulStatus);

        public void IVS_OCX_KeyEventNotice(uint ulKeyCtrl, uint ulKey) => Put("Key", ulKeyCtrl + "," + ulKey);

        public void IVS_OCX_RefreshWnd(uint ulType)
        {
            Put("Refresh", ulType);
            if (IsHandleCreated) Invalidate();
        }

        public int IVS_OCX_FullScreenDisplay() => Full(true);

        public int IVS_OCX_NormalScreenDisplay() => Full(false);

        int Full(bool on)
        {
            lock (L) { if ((Get("FullScreen", 0) == "1") == on) return IVS_FAIL; cs["FullScreen"] = Str(on); return 0; }
        }

        public int IVS_OCX_ChangePlayerLogo(string pFileName, int lSkinType)
        {
            if (string.IsNullOrEmpty(pFileName) || !File.Exists(pFileName)) return IVS_FILE_NOT_EXIST;
            Put("LogoSkin", lSkinType);
            return Put("Logo", pFileName);
        }

        public uint IVS_OCX_SetLocalPTZConfig(string pPTZConfig) => Platform.Xml(pPTZConfig) == null ? IVS_PARA_INVALID : (uint)Put("LocalPTZConfig", pPTZConfig);

        // ---- windows: layout, selection, per-window settings ----
        public int IVS_OCX_SetWndLayout(uint lWindowsNum)
        {
            lock (L)
            {
                if (lWindowsNum < 1 || lWindowsNum > 64) return IVS_PARA_INVALID;
                layout = lWindowsNum;
                if (active > layout) active = 1;
                return 0;
            }
        }

        public uint IVS_OCX_SetActiveWnd(uint ulWndID)
        {
            bool changed;
            lock (L)
            {
                if (ulWndID < 1 || ulWndID > layout) return IVS_WND_INVALID;
                changed = active != ulWndID;
                active = ulWndID;
            }
            if (changed)
                IVS_OCX_Windows_Event?.Invoke(this, new _DIVS_OCXPlayerEvents_IVS_OCX_Windows_EventEvent(IVS_EVENT_ACTIVE_WND_CHANGED,
                    new XElement("Content", E("WndID", ulWndID)).ToString(SaveOptions.DisableFormatting)));
            return 0;
        }

        public uint IVS_OCX_GetSelectWnd() { lock (L) return active; }

        // The first window of the layout with nothing playing; 0 if none.
        public int IVS_OCX_GetFreeWnd()
        {
            lock (L) return Enumerable.Range(1, (int)layout).FirstOrDefault(i => Win(i).Kind == null);
        }

        // The window under the cursor: the layout is a square grid ceil(sqrt(n)) wide over the client area; 0 outside.
        public int IVS_OCX_GetMouseWnd()
        {
            if (!IsHandleCreated) return 0;
            System.Drawing.Point p; System.Drawing.Size sz;
            try { p = PointToClient(Cursor.Position); sz = ClientSize; } catch (Exception) { return 0; }
            if (p.X < 0 || p.Y < 0 || p.X >= sz.Width || p.Y >= sz.Height) return 0;
            lock (L)
            {
                int g = (int)Math.Ceiling(Math.Sqrt(layout)), id = p.Y * g / sz.Height * g + p.X * g / sz.Width + 1;
                return id <= layout ? id : 0;
            }
        }

        public int IVS_OCX_SetCameraSwitchWnd(uint ulWndID, uint ulStyle) =>
            On(ulWndID, x => { cs["CameraSwitchWnd"] = Str(ulWndID); cs["CameraSwitchStyle"] = Str(ulStyle); return 0; });

        public int IVS_OCX_SetWndType(uint ulWndID, uint ulType) => Put(ulWndID, "WndType", ulType);

        // The window's type (default 0); -5 for a window outside the layout.
        public int IVS_OCX_GetWndType(uint ulWndID)
        {
            lock (L) return Chk(ulWndID, out var x) != 0 ? -IVS_WND_INVALID : (int)Math.Max(0, N(x.Get("WndType")));
        }

        public int IVS_OCX_SetDeviceName(uint ulWndID, string pDevName) => Put(ulWndID, "DeviceName", pDevName);

        public int IVS_OCX_SetTvwDeviceName(uint ulWndID, string pDevName, uint ulStatus) =>
            On(ulWndID, x => { x.S["DeviceName"] = pDevName; x.S["DeviceStatus"] = Str(ulStatus); return 0; });

        public int IVS_OCX_SetWndDrag(uint ulWndID, uint ulEnable) => ulEnable > 1 ? IVS_PARA_INVALID : Put(ulWndID, "Drag", ulEnable);

        public uint IVS_OCX_SetTitleBarStatus(uint ulWndID, uint ulStatusType, uint ulShow) =>
            (uint)(ulShow > 1 ? IVS_PARA_INVALID : Put(ulWndID, "TitleBarStatus" + ulStatusType, ulShow));

        public int IVS_OCX_SetToolbarButtonStatus(int lWndID, uint ulToolbarBtn, uint ulButtonStatus) => Put(lWndID, "ToolbarButton" + ulToolbarBtn, ulButtonStatus);

        public int IVS_OCX_SetWarnState(uint ulWndID, uint ulWarnState, uint ulWarnSeconds) =>
            On(ulWndID, x => { x.S["Warn"] = Str(ulWarnState); x.S["WarnSeconds"] = Str(ulWarnSeconds); return 0; });

        public int IVS_OCX_ShowPaneBar(uint ulWndID, uint ulVisible) => ulVisible > 1 ? IVS_PARA_INVALID : Put(ulWndID, "PaneBar", ulVisible);

        public int IVS_OCX_IALocusOverly(uint ulWinID, uint ulRuleType, uint ulStartOverly) => Put(ulWinID, "Overlay" + ulRuleType, ulStartOverly);

        public int IVS_OCX_IALocusOverlyEx(uint ulWinID, uint ulRuleType, uint ulStartOverly, string pNVRCode) =>
            On(ulWinID, x => { x.S["Overlay" + ulRuleType] = Str(ulStartOverly); x.S["OverlayNvr"] = pNVRCode; return 0; });

        public int IVS_OCX_SetPolygonGraphicsByPercent(uint ulWindowID, string pGraphicsXml) =>
            Platform.Xml(pGraphicsXml) == null ? IVS_PARA_INVALID : Put(ulWindowID, "Polygon", pGraphicsXml);

        public string IVS_OCX_GetPolygonGraphicsByPercent(uint ulWindowID) => OnS(ulWindowID, x =>
        {
            var g = Platform.Xml(x.Get("Polygon"));
            return R(0, E("WndID", ulWindowID), g?.Name.LocalName == "Content" ? (object)g.Elements() : g);
        }, false);

        public string IVS_OCX_SetPaneEMap(uint ulWndID) => OnS(ulWndID, x => { x.S["EMap"] = "1"; return R(0, E("WndID", ulWndID)); }, false);

        // ---- live video in a local window ----
        // Returns 0 once accepted (login 3, window 5, camera 8) and raises IVS_EVENT_REALPLAY_RESULT
        // (15 for an offline camera, which does not play).
        public int IVS_OCX_StartRealPlay_Async(string pMediaPara, string pCameraCode, int lWndID, uint ulTransID)
        {
            string ev;
            lock (L)
            {
                int r = Chk(lWndID, out var x, true);
                var c = Platform.Cam(pCameraCode);
                if (r == 0 && c == null) r = IVS_CAMERA_NOT_EXIST;
                if (r != 0) return r;
                int res = Offline(c) ? IVS_CAMERA_OFFLINE : 0;
                x.Stop();
                if (res == 0)
                {
                    x.Play("real", pCameraCode, DateTime.MinValue, DateTime.MinValue, ulTransID);
                    x.Stream = Platform.V(Platform.Xml(pMediaPara), "StreamType") ?? "1";
                }
                ev = R(res, E("WndID", lWndID), E("CameraCode", pCameraCode), E("TransID", ulTransID));
            }
            Raise(IVS_EVENT_REALPLAY_RESULT, ev);
            return 0;
        }

        public int IVS_OCX_StopRealPlay_Async(int lWndID) => StopKind(lWndID, "real");

        public string IVS_OCX_GetMediaInfo(uint ulWndID) => OnS(ulWndID, x => R(0, E("WndID", ulWndID), E("CameraCode", x.Cam),
            E("CameraName", (string)Platform.Cam(x.Cam)?.Element("CameraName")), E("StreamID", x.Stream), E("PlayType", x.Kind),
            E("TransID", x.Trans), E("Paused", Str(x.Paused)), E("Speed", Str(x.Speed)), E("LocalRecord", Str(x.Rec)), E("Sound", Str(x.Sound)),
            E("Volume", x.Vol)));

        public int IVS_OCX_SetStreamID(uint ulWndID, string pStreamID) =>
            On(ulWndID, x => { if (string.IsNullOrEmpty(pStreamID)) return IVS_PARA_INVALID; x.Stream = pStreamID; return 0; }, false, true);

        public string IVS_OCX_GetStreamID(uint ulWndID) => OnS(ulWndID, x => R(0, E("WndID", ulWndID), E("StreamID", x.Stream)));

        // Counts a snapshot of the window (Platform.Setting(ctl, "Snapshots", wnd)).
        public int IVS_OCX_LocalSnapshot(int lWndID) => On(lWndID, x => { x.Snaps++; return 0; }, false, true);

        public uint IVS_OCX_StartLocalRecord(string pRecordPara, int lWndID) =>
            (uint)On(lWndID, x => { if (x.Rec) return IVS_ALREADY_PLAYING; x.Rec = true; return 0; }, false, true);

        public int IVS_OCX_StopLocalRecord(int lWndID) =>
            On(lWndID, x => { if (!x.Rec) return IVS_NOT_PLAYING; x.Rec = false; return 0; }, false, true);

        public int IVS_OCX_SetVolume(int lWndID, uint ulVolumeValue) =>
            On(lWndID, x => { if (ulVolumeValue > 100) return IVS_PARA_INVALID; x.Vol = ulVolumeValue; return 0; }, false, true);

        // The window's volume (0..100, default 50), whether or not it plays; 0 for a window outside the layout.
        public uint IVS_OCX_GetVolume(int lWndID) { lock (L) return Chk(lWndID, out var x) == 0 ? x.Vol : 0; }

        // Sound on for this window, off for the others.
        public uint IVS_OCX_PlaySound(int lWndID) => (uint)On(lWndID, x =>
        {
            foreach (var w in wnds) if (w != null) w.Sound = false;
            x.Sound = true;
            return 0;
        }, false, true);

        public int IVS_OCX_VerifyWatermark(int lWndID, uint ulVerifyWatermark) => Put(lWndID, "Watermark", ulVerifyWatermark, true);

        // Needs live video of a PTZ camera in the window (6 / 2).
        public uint IVS_OCX_Set3DPTZ(uint ulWndID, uint ulStart3D) => (uint)On(ulWndID, x =>
        {
            if (x.Kind != "real") return IVS_NOT_PLAYING;
            if ((bool?)Platform.Cam(x.Cam)?.Element("PTZ") != true || ulStart3D > 1) return IVS_PARA_INVALID;
            x.S["3DPTZ"] = Str(ulStart3D);
            return 0;
        }, true, true);

        public string IVS_OCX_PtzControl(string pCameraCode, string pNVRCode, int lOperateCode, string pControlPara1, string pControlPara2) => QS(() =>
        {
            var c = Platform.Cam(pCameraCode);
            if (c == null) return R(IVS_CAMERA_NOT_EXIST);
            if ((bool?)c.Element("PTZ") != true) return R(IVS_PARA_INVALID);
            if (Offline(c)) return R(IVS_CAMERA_OFFLINE);
            return R(0, E("CameraCode", pCameraCode), E("OperateCode", lOperateCode), E("ControlPara1", pControlPara1), E("ControlPara2", pControlPara2));
        });

        // → TrackIndex 1, 2, ... per camera.
        public string IVS_OCX_AddCruiseTrack(string pCruiseTrackInfo) => QS(() =>
        {
            string cam = Platform.V(Platform.Xml(pCruiseTrackInfo), "CameraCode");
            if (cam == null) return R(IVS_PARA_INVALID);
            if (Platform.Cam(cam) == null) return R(IVS_CAMERA_NOT_EXIST);
            Platform.Cruise.TryGetValue(cam, out int n);
            Platform.Cruise[cam] = ++n;
            return R(0, E("CameraCode", cam), E("TrackIndex", n));
        });

        public string IVS_OCX_StartVoiceTalkback(string pTalkParam, string pCameraCode) => QS(() =>
        {
            var c = Platform.Cam(pCameraCode);
            if (c == null) return R(IVS_CAMERA_NOT_EXIST);
            if (Offline(c)) return R(IVS_CAMERA_OFFLINE);
            Platform.Talks[++Platform.LastHandle] = pCameraCode;
            return R(0, E("TalkbackHandle", Platform.LastHandle));
        });

        // 0, or 2 for a handle that is not talking.
        public int IVS_OCX_StopVoiceTalkback(uint ulTalkbackHandle) => QI(() => Platform.Talks.Remove(ulTalkbackHandle) ? 0 : IVS_PARA_INVALID);

        // ---- playback in a local window ----
        public int IVS_OCX_StartPlatformPlayBack(string pCameraCode, string pPlaybackParam, int lWndID) => Back("platform", pCameraCode, pPlaybackParam, lWndID);

        public int IVS_OCX_StartPUPlayBack(string pCameraCode, string pPlaybackParam, int lWndID) => Back("pu", pCameraCode, pPlaybackParam, lWndID);

        public int IVS_OCX_StartDisasterRecoveryPlayBack(string pCameraCode, string pPlaybackParam, int lWndID) => Back("disaster", pCameraCode, pPlaybackParam, lWndID);

        // Domain and NVR must be the camera's (else 2).
        public int IVS_OCX_StartBackupPlayBack(string pDomainCode, string pNVRCode, string pCameraCode, string pPlaybackParam, int lWndID) =>
            Back("backup", pCameraCode, pPlaybackParam, lWndID, c => SameStore(c, pDomainCode, pNVRCode));

        public int IVS_OCX_StopPlatformPlayBack(int lWndID) => StopKind(lWndID, "platform");

        public int IVS_OCX_StopPUPlayBack(int lWndID) => StopKind(lWndID, "pu");

        public int IVS_OCX_StopDisasterRecoveryPlayBack(int lWndID) => StopKind(lWndID, "disaster");

        public int IVS_OCX_StopBackupPlayBack(int lWndID) => StopKind(lWndID, "backup");

        // 19 if the file does not exist. The span is the param's StartTime/EndTime if given, else one hour from the file's time.
        public int IVS_OCX_StartLocalPlayBack(int lWndID, string pFileName, string pPlaybackParam) => On(lWndID, x =>
        {
            if (string.IsNullOrEmpty(pFileName) || !File.Exists(pFileName)) return IVS_FILE_NOT_EXIST;
            if (Platform.Span(null, Platform.Xml(pPlaybackParam), out var s, out var e) != 0) e = (s = File.GetLastWriteTime(pFileName)).AddHours(1);
            x.Play("local", null, s, e);
            x.S["File"] = pFileName;
            return 0;
        });

        public int IVS_OCX_StopLocalPlayBack(int lWndID) => StopKind(lWndID, "local");

        public int IVS_OCX_PlayBackPause(int lWndID) => On(lWndID, x => x.Pause(true), false, true);

        public int IVS_OCX_PlayBackResume(int lWndID) => On(lWndID, x => x.Pause(false), false, true);

        public int IVS_OCX_PlaybackFrameStepForward(int lWndID) => On(lWndID, x => x.Step(40), false, true);

        public int IVS_OCX_PlaybackFrameStepBackward(int lWndID) => On(lWndID, x => x.Step(-40), false, true);

        // Speeds 1/16 .. 16 (else 2).
        public int IVS_OCX_SetPlayBackSpeed(int lWndID, float fSpeed) =>
            On(lWndID, x => fSpeed < 1f / 16 || fSpeed > 16 ? IVS_PARA_INVALID : x.SetSpeed(fSpeed), false, true);

        public string IVS_OCX_GetPlayBackTime(int lWndID) => OnS(lWndID, x => !x.Back ? R(IVS_NOT_PLAYING)
            : R(0, E("WndID", lWndID), E("CurrentTime", Platform.T(x.Cur)), E("StartTime", Platform.T(x.Start)), E("EndTime", Platform.T(x.End))));

        // Moves to ulTime seconds after the span's start (2 beyond its end).
        public int IVS_OCX_SetPlayBackTime(int lWndID, uint ulTime) => On(lWndID, x =>
        {
            if (!x.Back) return IVS_NOT_PLAYING;
            if (x.Start.AddSeconds(ulTime) > x.End) return IVS_PARA_INVALID;
            x.Move(x.Start.AddSeconds(ulTime));
            return 0;
        }, false, true);

        public string IVS_OCX_GetMagnifyState(int lWndID) => OnS(lWndID, x => R(0, E("WndID", lWndID), E("MagnifyState", x.Get("Magnify") ?? "0")));

        // A playback in that local window goes back to speed 1 (decoders play at normal speed); 6 if none.
        public int IVS_OCX_AdjustSpeed4TVWall(int lWndID) => On(lWndID, x => x.SetSpeed(1));

        // pUnifiedQuery: CameraCode, StartTime, EndTime → the camera's records overlapping the span.
        public string IVS_OCX_QueryRecordList(string pUnifiedQuery) => QS(() =>
        {
            var q = Platform.Xml(pUnifiedQuery);
            var c = Platform.Cam(Platform.V(q, "CameraCode"));
            if (c == null) return R(q == null ? IVS_PARA_INVALID : IVS_CAMERA_NOT_EXIST);
            if (Platform.Span(null, q, out var s, out var e) != 0) return R(IVS_PARA_INVALID);
            var recs = Platform.Records(c, s, e).ToList();
            return R(0, E("CameraCode", (string)c.Element("CameraCode")), E("Total", recs.Count), new XElement("RecordList", recs));
        });

        // Starts a sync playback in each listed window (all checked first; an offline camera → 15).
        public int IVS_OCX_StartSyncPlay(string pSyncPlayInfo)
        {
            lock (L)
            {
                if (!LoggedIn) return IVS_NOT_LOGIN;
                var plays = new List<(long wnd, XElement cam, DateTime s, DateTime e)>();
                int r = Sync(pSyncPlayInfo, n => Chk(n, out _), plays);
                if (r == 0 && plays.Any(p => Offline(p.cam))) r = IVS_CAMERA_OFFLINE;
                if (r != 0) return r;
                foreach (var p in plays) Win(p.wnd).Play("sync", (string)p.cam.Element("CameraCode"), p.s, p.e);
                return 0;
            }
        }

        public int IVS_OCX_StopSyncPlay()
        {
            lock (L)
            {
                var sync = wnds.Where(w => w?.Kind == "sync").ToList();
                sync.ForEach(w => w.Stop());
                return sync.Count > 0 ? 0 : IVS_NOT_PLAYING;
            }
        }

        // ---- TV walls ----
        public int IVS_OCX_SetTVWallWndLayout(uint ulTVWallID) =>
            QI(() => Platform.Wall(ulTVWallID) == null ? IVS_TVWALL_NOT_EXIST : Put("TVWallLayout", ulTVWallID));

        // The wall windows of a cell ("3" or "4,5"); "" for an unknown wall or cell. Needs no login.
        public string IVS_OCX_GetPaneWndID(uint ulTVWallID, uint ulPaneID)
        {
            lock (L)
            {
                var tw = Platform.Wall(ulTVWallID);
                return tw == null ? "" : string.Join(",", Platform.Wnds(tw).Select((w, i) => (w.cell, i + 1)).Where(w => w.cell == ulPaneID).Select(w => w.Item2));
            }
        }

        public int IVS_OCX_StartRealPlayTVWall_Async(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID, uint ulTransID) =>
            WallStart(ulTVWallID, ulWndID, pCameraCode, pRealplayParam, ulTransID, "real");

        public int IVS_OCX_StopRealPlayTVWall_Async(uint ulTVWallID, uint ulWndID) => WallStop(ulTVWallID, ulWndID, null, "real", "patrol");

        public int IVS_OCX_StartTvuRealPlay(uint ulTVWallID, string pCameraCode, string pRealplayParam, uint ulWndID) =>
            WallStart(ulTVWallID, ulWndID, pCameraCode, pRealplayParam, 0, "tvu", TvuOnly);

        public int IVS_OCX_StopTvuRealPlay(uint ulTVWallID, uint ulWndID) => WallStop(ulTVWallID, ulWndID, TvuOnly, "tvu", "patrol");

        // Plays the first camera of the list (all must exist) and keeps the list.
        public int IVS_OCX_StartRealPlayTVWallPatrol(uint ulTVWallID, string pCameraList, string pRealplayParam, uint ulWndID, uint ulTransID)
        {
            var cams = Platform.Xml(pCameraList)?.Descendants("CameraCode").Select(c => c.Value).ToList();
            if (cams == null || cams.Count == 0) return IVS_PARA_INVALID;
            return WallStart(ulTVWallID, ulWndID, cams[0], pRealplayParam, ulTransID, "patrol", tw => cams.All(c => Platform.Cam(c) != null) ? 0 : IVS_CAMERA_NOT_EXIST, cams);
        }

        // pReqXml: TVWallID, WndID, CameraList on a TVU wall → ResultCode, TVWallID, WndID.
        public string IVS_OCX_TvuStartPatrol(string pReqXml)
        {
            var x = Platform.Xml(pReqXml);
            var cams = x?.Descendants("CameraCode").Select(c => c.Value).ToList();
            long wall = N(Platform.V(x, "TVWallID")), wnd = N(Platform.V(x, "WndID"));
            if (cams == null || cams.Count == 0 || wall < 0) return R(IVS_PARA_INVALID);
            int r = WallStart((uint)wall, wnd, cams[0], null, 0, "patrol", tw => TvuOnly(tw) != 0 ? IVS_PARA_INVALID
                : cams.All(c => Platform.Cam(c) != null) ? 0 : IVS_CAMERA_NOT_EXIST, cams);
            return R(r, E("TVWallID", wall), E("WndID", wnd));
        }

        public int IVS_OCX_StartPlatformPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID) =>
            WallStart(ulTVWallID, ulWndID, pCameraCode, pPlaybackParam, 0, "platform");

        public int IVS_OCX_StartPlatformPlayBackTVWall_Async(uint ulTVWallID, string pCameraCode, string pPlaybackParam, uint ulWndID, uint ulTransID) =>
            WallStart(ulTVWallID, ulWndID, pCameraCode, pPlaybackParam, ulTransID, "platform");

        public int IVS_OCX_StartPUPlayBackTVWall(uint ulTVWallID, string pCameraCode, string pPlaybackParam, int lWndID) =>
            WallStart(ulTVWallID, lWndID, pCameraCode, pPlaybackParam, 0, "pu");

        public int IVS_OCX_StartBackupPlayBackTVWall(uint ulTVWallID, string pDomainCode, string pNVRCode, string pCameraCode, string pPlaybackParam, int lWndID) =>
            WallStart(ulTVWallID, lWndID, pCameraCode, pPlaybackParam, 0, "backup", tw => SameStore(Platform.Cam(pCameraCode), pDomainCode, pNVRCode));

        public int IVS_OCX_StopPlatformPlayBackTVWall(uint ulTVWallID, uint ulWndID) => WallStop(ulTVWallID, ulWndID, null, "platform");

        public int IVS_OCX_StopPlatformPlayBackTVWall_Async(uint ulTVWallID, uint ulWndID) => WallStop(ulTVWallID, ulWndID, null, "platform");

        public int IVS_OCX_StopPUPlayBackTVWall(uint ulTVWallID, int lWndID) => WallStop(ulTVWallID, lWndID, null, "pu");

        public int IVS_OCX_StopBackuplayBackTVWall(uint ulTVWallID, int lWndID) => WallStop(ulTVWallID, lWndID, null, "backup");

        // Each listed pane is checked first, then each starts a sync playback (reported like other starts).
        public int IVS_OCX_StartSyncPlayTVWall(uint ulTVWallID, string pSyncPlayInfo)
        {
            var msgs = new List<string>();
            lock (L)
            {
                var plays = new List<(long wnd, XElement cam, DateTime s, DateTime e)>();
                int r = WallChk(ulTVWallID, 1, false, out _);
                if (r == IVS_WND_INVALID) r = 0;
                if (r == 0) r = Sync(pSyncPlayInfo, n => WallChk(ulTVWallID, n, true, out _), plays);
                if (r != 0) return r;
                foreach (var p in plays)
                {
                    var x = Pane(ulTVWallID, p.wnd);
                    string cam = (string)p.cam.Element("CameraCode");
                    x.Stop();
                    if (!Offline(p.cam)) { x.Play("sync", cam, p.s, p.e); x.Owner = this; }
                    msgs.Add(TvMsg(StartBack, Offline(p.cam) ? IVS_CAMERA_OFFLINE : 0, ulTVWallID, p.wnd, cam, 0));
                }
            }
            Tv(msgs);
            return 0;
        }

        public int IVS_OCX_StopSyncPlayTVWall(uint ulTVWallID)
        {
            var msgs = new List<string>();
            lock (L)
            {
                int r = WallChk(ulTVWallID, 1, false, out _);
                if (r != 0 && r != IVS_WND_INVALID) return r;
                foreach (var kv in Platform.Panes.Where(kv => kv.Key >> 32 == ulTVWallID && kv.Value.Kind == "sync"))
                {
                    msgs.Add(TvMsg(StopBack, 0, ulTVWallID, (uint)kv.Key, kv.Value.Cam, 0));
                    kv.Value.Stop();
                }
            }
            Tv(msgs);
            return msgs.Count > 0 ? 0 : IVS_NOT_PLAYING;
        }

        public int IVS_OCX_PlayBackPauseTVWall(uint ulTVWallID, int lWndID) => WallOn(ulTVWallID, lWndID, x => x.Pause(true));

        public int IVS_OCX_PlayBackResumeTVWall(uint ulTVWallID, int lWndID) => WallOn(ulTVWallID, lWndID, x => x.Pause(false));

        public int IVS_OCX_PlaybackFrameStepForwardTVWall(uint ulTVWallID, int lWndID) => WallOn(ulTVWallID, lWndID, x => x.Step(40));

        // Status 0 normal, 1 alarm (else 2), kept per (wall, window): Platform.PaneStatus.
        public int IVS_OCX_SetTVWallPaneStatus(uint ulTVWallID, uint ulPaneID, uint ulPaneStatus) => WallOn(ulTVWallID, ulPaneID, x =>
        {
            if (ulPaneStatus > 1) return IVS_PARA_INVALID;
            Platform.PaneStat[Platform.Key(ulTVWallID, ulPaneID)] = ulPaneStatus;
            return 0;
        });

        public string IVS_OCX_GetTVWallList() => QS(() => R(0, new XElement("TVWallList",
            Platform.All("TVWallList", "TVWall").Select(w => new XElement("TVWall", w.Element("ID"), w.Element("Name"), w.Element("IsTvu"))))));

        public string IVS_OCX_GetTVWallByID(uint ulTVWallID) => QS(() => Platform.Wall(ulTVWallID) is XElement w ? R(0, w) : R(IVS_TVWALL_NOT_EXIST));

        // pTVWallXml: a TVWall element with ID and Layout; replaces that wall's Layout.
        public int IVS_OCX_ModifyTVWallLayout(string pTVWallXml) => QI(() =>
        {
            var x = Platform.Xml(pTVWallXml)?.DescendantsAndSelf("TVWall").FirstOrDefault();
            long id = N((string)x?.Element("ID"));
            if (x?.Element("Layout") == null || id < 0) return IVS_PARA_INVALID;
            var tw = Platform.Wall((uint)id);
            if (tw == null) return IVS_TVWALL_NOT_EXIST;
            tw.Element("Layout")?.Remove();
            tw.Add(new XElement(x.Element("Layout")));
            return 0;
        });

        public int IVS_OCX_SetTVWallTempScenario(string pScenarioXml) => QI(() =>
        {
            long id = N(Platform.Xml(pScenarioXml)?.Element("TVWallID")?.Value);
            if (id < 0) return IVS_PARA_INVALID;
            if (Platform.Wall((uint)id) == null) return IVS_TVWALL_NOT_EXIST;
            Platform.Temp[(uint)id] = pScenarioXml;
            return 0;
        });

        // The XML last set for the wall, or "" (also when not logged in).
        public string IVS_OCX_GetTVWallTempScenario(uint ulTVWallID)
        {
            lock (L) return LoggedIn && Platform.Temp.TryGetValue(ulTVWallID, out var s) ? s : "";
        }

        public string IVS_OCX_GetCameraSwitchList() => QS(() => R(0, new XElement("SequenceList", Platform.All("SequenceList", "Sequence"))));

        public string IVS_OCX_GetCameraSwitchPlanList() =>
            QS(() => R(0, new XElement("CameraSwitchPlanList", Platform.All("CameraSwitchPlanList", "CameraSwitchPlan"))));

        // Removes the plans binding that sequence to that wall: 0, or 1 if none.
        public int IVS_OCX_DelCameraSwitchPlanTVWall(uint ulTVWallID, string pCameraSwitchID) => QI(() =>
        {
            var plans = Platform.All("CameraSwitchPlanList", "CameraSwitchPlan").Where(p => (string)p.Element("CameraSwitchID") == pCameraSwitchID
                && (string)p.Element("TVWallID") == ulTVWallID.ToString(Platform.Inv)).ToList();
            plans.ForEach(p => p.Remove());
            return plans.Count > 0 ? 0 : IVS_FAIL;
        });

        // pReqXml: TVWallID, ScreenNo (1..ScreenNum of a TVU wall, else 2).
        public string IVS_OCX_TvuSwitchScreen(string pReqXml) => Tvu(pReqXml, (id, tw, x) =>
        {
            long no = N(Platform.V(x, "ScreenNo"));
            if (no < 1 || no > ((int?)tw.Element("ScreenNum") ?? 1)) return R(IVS_PARA_INVALID);
            Platform.Screens[id] = (int)no;
            return R(0, E("TVWallID", id), E("ScreenNo", no));
        });

        public string IVS_OCX_TvuGetSwitchScreenNum(string pReqXml) => Tvu(pReqXml, (id, tw, x) =>
            R(0, E("TVWallID", id), E("ScreenNum", (int?)tw.Element("ScreenNum") ?? 1), E("CurrentScreen", Platform.Screens.TryGetValue(id, out int c) ? c : 1)));

        string Tvu(string req, Func<uint, XElement, XElement, string> f) => QS(() =>
        {
            var x = Platform.Xml(req);
            long id = N(Platform.V(x, "TVWallID"));
            var tw = id < 0 ? null : Platform.Wall((uint)id);
            return x == null ? R(IVS_PARA_INVALID) : tw == null ? R(IVS_TVWALL_NOT_EXIST) : !IsTvu(tw) ? R(IVS_PARA_INVALID) : f((uint)id, tw, x);
        });

        // ---- decoders ----
        static readonly string[] PublicFields = { "Code", "Name", "IP", "Port", "Vendor", "ChannelNum" };

        static XElement Public(XElement d, params string[] more) => new XElement("Decoder", PublicFields.Concat(more).Select(n => d.Element(n)));

        // Copies the given fields; LoginPassword arrives as a buffer address and is stored as the text read there.
        static void Apply(XElement to, XElement from)
        {
            foreach (var e in from.Elements().Where(e => e.Name.LocalName != "Config"))
                to.SetElementValue(e.Name.LocalName, e.Name.LocalName == "LoginPassword" ? Platform.ReadAddr(e.Value) ?? "" : e.Value);
        }

        static XElement DecoderArg(string xml) => Platform.Xml(xml)?.DescendantsAndSelf("Decoder").FirstOrDefault();

        public string IVS_OCX_GetDecoderList() =>
            QS(() => R(0, new XElement("DecoderList", Platform.All("DecoderList", "Decoder").Select(d => Public(d)))));

        public string IVS_OCX_GetDecoderInfo(string pDecoderID) => QS(() => Platform.Dec(pDecoderID) is XElement d ? R(0, Public(d, "LoginName")) : R(IVS_DECODER_NOT_EXIST));

        public string IVS_OCX_GetDecoderConfig(string pDecoderID) =>
            QS(() => Platform.Dec(pDecoderID) is XElement d ? R(0, E("DecoderID", pDecoderID), d.Element("Config") ?? new XElement("Config")) : R(IVS_DECODER_NOT_EXIST));

        // pConfigXml: DecoderID (or Code) and a Config element, which replaces the decoder's.
        public int IVS_OCX_SetDecoderConfig(string pConfigXml) => QI(() =>
        {
            var x = Platform.Xml(pConfigXml);
            var cfg = x?.DescendantsAndSelf("Config").FirstOrDefault();
            if (cfg == null) return IVS_PARA_INVALID;
            var d = Platform.Dec(Platform.V(x, "DecoderID") ?? Platform.V(x, "Code"));
            if (d == null) return IVS_DECODER_NOT_EXIST;
            d.Element("Config")?.Remove();
            d.Add(new XElement(cfg));
            return 0;
        });

        // → ResultCode 0 and DecoderID; 17 if the code exists, 2 without code or IP.
        public string IVS_OCX_AddDecoder(string pDecoderXml) => QS(() =>
        {
            var d = DecoderArg(pDecoderXml);
            string code = (string)d?.Element("Code");
            if (string.IsNullOrEmpty(code) || string.IsNullOrEmpty((string)d.Element("IP"))) return R(IVS_PARA_INVALID);
            if (Platform.Dec(code) != null) return R(IVS_DECODER_EXIST);
            var n = new XElement("Decoder");
            Apply(n, d);
            var list = Platform.Root.Element("DecoderList");
            if (list == null) Platform.Root.Add(list = new XElement("DecoderList"));
            list.Add(n);
            return R(0, E("DecoderID", code));
        });

        public int IVS_OCX_ModifyDecoder(string pDecoderXml) => QI(() =>
        {
            var d = DecoderArg(pDecoderXml);
            string code = (string)d?.Element("Code");
            if (string.IsNullOrEmpty(code)) return IVS_PARA_INVALID;
            var old = Platform.Dec(code);
            if (old == null) return IVS_DECODER_NOT_EXIST;
            Apply(old, d);
            return 0;
        });

        public int IVS_OCX_DeleteDecoder(string pDecoderID) => QI(() =>
        {
            var d = Platform.Dec(pDecoderID);
            if (d == null) return IVS_DECODER_NOT_EXIST;
            d.Remove();
            Platform.PortCfg.Remove(pDecoderID);
            return 0;
        });

        // 0 if the decoder at that IP and port has that login name and password (read from
        // pPasswordBuffer's address, or pPassword when no address is given); 12 if not; 10 if none.
        public int IVS_OCX_ValidateDecoder(string pDecoderIP, string pUserName, string pPassword, int lPort, string pVendor, string pPasswordBuffer) => QI(() =>
        {
            var d = Platform.All("DecoderList", "Decoder").FirstOrDefault(x => (string)x.Element("IP") == pDecoderIP && N((string)x.Element("Port")) == lPort);
            if (d == null) return IVS_DECODER_NOT_EXIST;
            string pwd = string.IsNullOrEmpty(pPasswordBuffer) ? pPassword : Platform.ReadAddr(pPasswordBuffer);
            return (string)d.Element("LoginName") == pUserName && (string)d.Element("LoginPassword") == pwd ? 0 : IVS_PASSWORD_ERROR;
        });

        // The decoder's channel count. Errors are negative so that no count is taken for a
        // code: -3 not logged in, -10 unknown decoder.
        public int IVS_OCX_GetTVWallAbility(string pDecoderID) => Dec(pDecoderID, d => (int?)d.Element("ChannelNum") ?? 0);

        // 1 if the decoder's ports were configured (SetTVWallPortConfig), 0 if not; -3 / -10 as GetTVWallAbility.
        public int IVS_OCX_GetTVWallPortConfig(string pDecoderID) => Dec(pDecoderID, d => Platform.PortCfg.Contains(pDecoderID) ? 1 : 0);

        public int IVS_OCX_SetTVWallPortConfig(string pDecoderID) => -Dec(pDecoderID, d => { Platform.PortCfg.Add(pDecoderID); return 0; });

        int Dec(string id, Func<XElement, int> f)
        {
            lock (L) return !LoggedIn ? -IVS_NOT_LOGIN : Platform.Dec(id) is XElement d ? f(d) : -IVS_DECODER_NOT_EXIST;
        }

        // ---- platform queries answered on the Init control, and settings ----
        // Type 1 = cameras (other types: an empty list); 1-based inclusive indexes (2 if from is 0 or to < from).
        public int IVS_OCX_GetDeviceList(uint ulDeviceType, uint ulFromIndex, uint ulToIndex) => ToInit(IVS_EVENT_DEVICE_LIST, () =>
        {
            if (ulFromIndex < 1 || ulToIndex < ulFromIndex) return null;
            var all = ulDeviceType == 1 ? Platform.All("CameraList", "Camera").ToList() : new List<XElement>();
            var page = all.Skip((int)Math.Min(ulFromIndex - 1L, int.MaxValue)).Take((int)Math.Min(ulToIndex - ulFromIndex + 1L, int.MaxValue))
                .Select(c => new XElement("Device", c.Element("CameraCode"), c.Element("CameraName"), c.Element("Status")));
            return R(0, E("DeviceType", ulDeviceType), E("FromIndex", ulFromIndex), E("ToIndex", ulToIndex), E("Total", all.Count), new XElement("DeviceList", page));
        });

        public int IVS_OCX_GetDomainRoute() => ToInit(IVS_EVENT_DOMAIN_ROUTE, () => R(0, new XElement("DomainRoute", Platform.All("DomainRoute", "Domain"))));

        public int IVS_OCX_GetExDomainList(string pQueryInfo) =>
            ToInit(IVS_EVENT_EX_DOMAIN_LIST, () => R(0, new XElement("ExDomainList", Platform.All("ExDomainList", "ExDomain"))));

        // The domain must be in the domain route (else 2).
        public int IVS_OCX_SetProgressionTransmit(bool bEnable, string pDomainCode) => QI(() =>
        {
            if (Platform.Find("DomainRoute", "Domain", "DomainCode", pDomainCode) == null) return IVS_PARA_INVALID;
            Platform.Progression = bEnable ? pDomainCode : null;
            return 0;
        });

        public int IVS_OCX_SetLogLevel(uint ulLogLevel) { lock (L) Platform.Level = ulLogLevel; return 0; }
    }
}
