// STAND-IN: the video platform behind the stand-in player control (stubs/AxIVS_OCXPlayer.cs). The
// real platform cannot be had here; this keeps its state for the whole process, loaded from the XML
// file that the setting PlatformData names (default platform.xml beside the program).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Xml.Linq;

namespace AxIVS_OCXPlayer
{
    // Process-wide platform state. All of it is guarded by L.
    public static class Platform
    {
        internal static readonly object L = new object();
        internal static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
        static XDocument doc;
        internal static string User;                  // the logged-in user, null when none
        internal static AxIVS_OCXPlayer Receiver;     // the control IVS_OCX_Init was last called on
        internal static readonly Dictionary<long, W> Panes = new Dictionary<long, W>();       // (wall, window) -> play
        internal static readonly Dictionary<long, uint> PaneStat = new Dictionary<long, uint>();
        internal static readonly Dictionary<uint, string> Temp = new Dictionary<uint, string>();   // temp scenarios
        internal static readonly HashSet<string> PortCfg = new HashSet<string>();
        internal static readonly Dictionary<uint, int> Screens = new Dictionary<uint, int>();     // TVU current screen
        internal static readonly Dictionary<uint, string> Talks = new Dictionary<uint, string>(); // talkback handle -> camera
        internal static readonly Dictionary<string, int> Cruise = new Dictionary<string, int>();  // camera -> tracks
        internal static uint LastHandle, Level;
        internal static string Progression;

        // The platform data (loaded on first use). Tests may edit it; calls read it live.
        public static XDocument Data { get { lock (L) return doc ?? (doc = Load()); } }

        // Re-reads the file and resets the platform: logs out, clears wall plays, pane
        // status, temp scenarios, port configs, TVU screens, talkbacks and cruise tracks. The Init
        // receiver and the controls' own windows are kept.
        public static void Reload()
        {
            lock (L)
            {
                doc = Load(); User = Progression = null; Level = 0;
                Panes.Clear(); PaneStat.Clear(); Temp.Clear(); PortCfg.Clear(); Screens.Clear(); Talks.Clear(); Cruise.Clear();
            }
        }

        public static string LoggedInUser { get { lock (L) return User; } }

        public static uint LogLevel { get { lock (L) return Level; } }

        // What plays on window wnd of wall wall:
        // "kind:camera" (kind real, patrol, tvu, platform, pu, backup or sync), with ":paused"
        // appended while paused; null when nothing plays there.
        public static string WallPane(uint wall, uint wnd)
        {
            lock (L) return Panes.TryGetValue(Key(wall, wnd), out var p) && p.Kind != null ? p.Kind + ":" + p.Cam + (p.Paused ? ":paused" : "") : null;
        }

        // The status last set on a wall pane (0 normal, 1 alarm).
        public static uint PaneStatus(uint wall, uint pane) { lock (L) return PaneStat.TryGetValue(Key(wall, pane), out var s) ? s : 0; }

        // A setting of a control (wnd 0) or of one of its windows, as text; null if never
        // set. Keys are listed with AxIVS_OCXPlayer.Get and W.Get.
        public static string Setting(AxIVS_OCXPlayer control, string key, uint wnd = 0) { lock (L) return control.Get(key, wnd); }

        static XDocument Load()
        {
            string f = ConfigurationManager.AppSettings["PlatformData"];
            return XDocument.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, string.IsNullOrEmpty(f) ? "platform.xml" : f));
        }

        internal static long Key(uint wall, long wnd) => ((long)wall << 32) | (uint)wnd;
        internal static XElement Root => Data.Root;
        internal static IEnumerable<XElement> All(string list, string item) => Root.Element(list)?.Elements(item) ?? Enumerable.Empty<XElement>();
        internal static XElement Find(string list, string item, string key, string val) =>
            val == null ? null : All(list, item).FirstOrDefault(e => (string)e.Element(key) == val);
        internal static XElement Cam(string code) => Find("CameraList", "Camera", "CameraCode", code);
        internal static XElement Wall(uint id) => Find("TVWallList", "TVWall", "ID", id.ToString(Inv));
        internal static XElement Dec(string code) => Find("DecoderList", "Decoder", "Code", code);
        internal static string Smu => (string)Root.Element("Address")?.Element("SmuPass");

        // The wall's windows in order: the cell each belongs to and its decoder channel (or null).
        internal static List<(int cell, string chan)> Wnds(XElement wall)
        {
            var r = new List<(int, string)>();
            foreach (var c in wall.Element("Layout")?.Element("TVWallCells")?.Elements("TVWallCell") ?? Enumerable.Empty<XElement>())
            {
                var ch = c.Element("TVWallChannels")?.Elements("TVWallChannel").Select(x => (string)x.Element("Code")).ToList() ?? new List<string>();
                int split = (int?)c.Element("Split") ?? 1, cell = (int?)c.Element("WindId") ?? 0;
                for (int k = 0; k < split; k++) r.Add((cell, k < ch.Count ? ch[k] : null));
            }
            return r;
        }

        internal static XElement Xml(string s) { try { return string.IsNullOrWhiteSpace(s) ? null : XElement.Parse(s); } catch { return null; } }

        // The first element named n at or below e (any depth, with or without a Content wrapper).
        internal static string V(XElement e, string n) => e?.DescendantsAndSelf().FirstOrDefault(x => x.Name.LocalName == n)?.Value;

        internal static bool Time(string s, out DateTime t) => DateTime.TryParseExact(s, "yyyyMMddHHmmss", Inv, DateTimeStyles.None, out t);

        internal static string T(DateTime t) => t.ToString("yyyyMMddHHmmss", Inv);

        // Reads StartTime/EndTime from e (2 if bad) and, if cam is given, requires one of
        // its records to overlap the span (11 if none).
        internal static int Span(XElement cam, XElement e, out DateTime s, out DateTime t)
        {
            t = default(DateTime);
            if (!Time(V(e, "StartTime"), out s) || !Time(V(e, "EndTime"), out t) || t < s) return AxIVS_OCXPlayer.IVS_PARA_INVALID;
            return cam == null || Records(cam, s, t).Any() ? 0 : AxIVS_OCXPlayer.IVS_NO_RECORD;
        }

        internal static IEnumerable<XElement> Records(XElement cam, DateTime s, DateTime t) =>
            cam.Element("RecordList")?.Elements("Record").Where(r => Time((string)r.Element("StartTime"), out var a)
                && Time((string)r.Element("EndTime"), out var b) && a <= t && b >= s) ?? Enumerable.Empty<XElement>();

        // The NUL-terminated UTF-8 text at the address given as decimal text; null if none.
        internal static string ReadAddr(string a)
        {
            if (!long.TryParse(a?.Trim(), NumberStyles.Integer, Inv, out long p) || p == 0) return null;
            var b = new List<byte>();
            for (int i = 0; i < 4096; i++) { byte x = Marshal.ReadByte(new IntPtr(p), i); if (x == 0) break; b.Add(x); }
            return Encoding.UTF8.GetString(b.ToArray());
        }

        // base64(IV || AES-256-CBC PKCS7 cipher text) with a 64-hex-digit key; null on failure.
        internal static string Decrypt(string cipher, string key)
        {
            try
            {
                if (key == null || key.Length != 64) return null;
                byte[] k = Enumerable.Range(0, 32).Select(i => Convert.ToByte(key.Substring(i * 2, 2), 16)).ToArray();
                byte[] d = Convert.FromBase64String(cipher);
                if (d.Length < 32) return null;
                using (var aes = Aes.Create())
                {
                    aes.Mode = CipherMode.CBC; aes.Padding = PaddingMode.PKCS7; aes.Key = k; aes.IV = d.Take(16).ToArray();
                    using (var dec = aes.CreateDecryptor()) return Encoding.UTF8.GetString(dec.TransformFinalBlock(d, 16, d.Length - 16));
                }
            }
            catch { return null; }
        }
    }

    // What plays in a window of a control or on a wall pane, and the window's settings.
    internal sealed class W
    {
        internal string Kind, Cam, Stream = "1";
        internal List<string> Cams;
        internal AxIVS_OCXPlayer Owner;
        internal uint Trans, Vol = 50;
        internal bool Paused, Rec, Sound;
        internal float Speed = 1;
        internal int Snaps;
        internal DateTime Start, End, Pos, At;
        internal readonly Dictionary<string, string> S = new Dictionary<string, string>();

        // A playback (it has a span and a current time) rather than live video.
        internal bool Back => IsBack(Kind);

        internal static bool IsBack(string kind) => kind != null && kind != "real" && kind != "patrol" && kind != "tvu";

        // The current playback time: it moves with real time x speed while not paused, within the span.
        internal DateTime Cur => Clamp(Paused ? Pos : Pos.AddTicks((long)((DateTime.UtcNow - At).Ticks * (double)Speed)));

        DateTime Clamp(DateTime t) => t > End ? End : t < Start ? Start : t;

        internal void Play(string kind, string cam, DateTime s, DateTime e, uint trans = 0)
        {
            Stop(); Kind = kind; Cam = cam; Start = Pos = s; End = e; At = DateTime.UtcNow; Trans = trans;
        }

        internal int Stop() { Kind = Cam = null; Cams = null; Owner = null; Paused = Rec = Sound = false; Speed = 1; Trans = 0; Stream = "1"; return 0; }

        internal void Move(DateTime pos) { Pos = Clamp(pos); At = DateTime.UtcNow; }

        internal int SetSpeed(float f) { if (!Back) return AxIVS_OCXPlayer.IVS_NOT_PLAYING; Move(Cur); Speed = f; return 0; }

        // Pause (p) or resume: 6 when pausing what is not running, 7 when resuming what runs.
        internal int Pause(bool p)
        {
            if (!Back) return AxIVS_OCXPlayer.IVS_NOT_PLAYING;
            if (Paused == p) return p ? AxIVS_OCXPlayer.IVS_NOT_PLAYING : AxIVS_OCXPlayer.IVS_ALREADY_PLAYING;
            Move(Cur); Paused = p; return 0;
        }

        // One frame (40 ms) forward or back; needs a paused playback (7 while it runs).
        internal int Step(int ms)
        {
            if (!Back) return AxIVS_OCXPlayer.IVS_NOT_PLAYING;
            if (!Paused) return AxIVS_OCXPlayer.IVS_ALREADY_PLAYING;
            Move(Pos.AddMilliseconds(ms)); return 0;
        }

        // Keys: Kind, Camera, StreamID, Paused, Speed, Record, Sound, Volume, Snapshots,
        // CurrentTime, and the stored ones (WndType, DeviceName, DeviceStatus, Drag, PaneBar, Warn,
        // WarnSeconds, TitleBarStatus{type}, ToolbarButton{button}, Overlay{rule}, OverlayNvr,
        // Polygon, EMap, Watermark, 3DPTZ, File).
        internal string Get(string k)
        {
            switch (k)
            {
                case "Kind": return Kind;
                case "Camera": return Cam;
                case "StreamID": return Stream;
                case "Paused": return Paused ? "1" : "0";
                case "Speed": return Speed.ToString(Platform.Inv);
                case "Record": return Rec ? "1" : "0";
                case "Sound": return Sound ? "1" : "0";
                case "Volume": return Vol.ToString(Platform.Inv);
                case "Snapshots": return Snaps.ToString(Platform.Inv);
                case "CurrentTime": return Back ? Platform.T(Cur) : null;
                default: return S.TryGetValue(k, out var v) ? v : null;
            }
        }
    }
}
