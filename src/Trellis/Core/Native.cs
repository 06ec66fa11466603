using System.Runtime.InteropServices;

namespace Trellis.Core;

/// <summary>
/// The Win32 calls Trellis makes, with the constants it passes. Coordinates are physical pixels,
/// since the app is per-monitor DPI aware.
/// </summary>
public static class Native
{
    const string User = "user32.dll", Kernel = "kernel32.dll", Dwm = "dwmapi.dll";

    [StructLayout(LayoutKind.Sequential)]
    public struct Point
    {
        public int X, Y;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MonitorInfoEx
    {
        /// <summary>
        /// Must be set to Marshal.SizeOf&lt;MonitorInfoEx&gt;() before GetMonitorInfoW, or the call
        /// fails.
        /// </summary>
        public int Size;
        public Rect Monitor;
        public Rect Work;
        public uint Flags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Device;
    }

    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DisplayDevice
    {
        /// <summary>
        /// Must be set to Marshal.SizeOf&lt;DisplayDevice&gt;() before EnumDisplayDevicesW.
        /// </summary>
        public int Size;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)] public string Name;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Text;
        public int State;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string? Id;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)] public string Key;
    }

    /// <summary>A process as Trellis sees it. Path is "" when the process could not be opened.</summary>
    public sealed record Proc(uint Pid, string Path, string? AppId, bool Elevated);

    /// <summary>
    /// A delegate handed to a hook or enumeration must stay referenced while native code can call
    /// it. Otherwise the collector may free it under a live hook.
    /// </summary>
    public delegate void WinEventProc(nint hook, uint ev, nint hwnd, int idObject, int idChild, uint thread, uint time);
    public delegate nint LowLevelProc(int code, nint wParam, nint lParam);
    public delegate bool EnumWindowsProc(nint hwnd, nint lParam);
    public delegate bool MonitorEnumProc(nint hMon, nint hdc, nint rect, nint data);

    public const uint MONITOR_DEFAULTTONEAREST = 2;

    public const long WS_THICKFRAME = 0x40000, WS_CAPTION = 0xC00000, WS_CHILD = 0x40000000;
    public const long WS_EX_TOOLWINDOW = 0x80, WS_EX_NOACTIVATE = 0x08000000, WS_EX_TOPMOST = 0x8;

    public const uint SWP_NOSIZE = 1, SWP_NOMOVE = 2, SWP_NOZORDER = 4, SWP_NOACTIVATE = 0x10, SWP_ASYNCWINDOWPOS = 0x4000;
    public const int SW_MAXIMIZE = 3, SW_SHOWMINNOACTIVE = 7;
    public const nint HWND_TOPMOST = -1, HWND_NOTOPMOST = -2;

    public const uint EVENT_SYSTEM_FOREGROUND = 3, EVENT_SYSTEM_MOVESIZESTART = 0xA, EVENT_SYSTEM_MOVESIZEEND = 0xB,
        EVENT_SYSTEM_MINIMIZEEND = 0x17, EVENT_OBJECT_CREATE = 0x8000, EVENT_OBJECT_LOCATIONCHANGE = 0x800B;
    /// <summary>
    /// OUTOFCONTEXT delivers events to the thread that set the hook, which must pump messages.
    /// </summary>
    public const uint WINEVENT_OUTOFCONTEXT = 0, WINEVENT_SKIPOWNPROCESS = 2;
    public const int OBJID_WINDOW = 0;

    /// <summary>
    /// MOD_NOREPEAT stops a held combination from sending WM_HOTKEY again.
    /// </summary>
    public const int MOD_ALT = 1, MOD_CONTROL = 2, MOD_SHIFT = 4, MOD_WIN = 8, MOD_NOREPEAT = 0x4000;
    public const int ERROR_HOTKEY_ALREADY_REGISTERED = 1409, WM_HOTKEY = 0x312, WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104, WH_KEYBOARD_LL = 13;
    public const int VK_SHIFT = 0x10, VK_CONTROL = 0x11, VK_MENU = 0x12, VK_LWIN = 0x5B, VK_RWIN = 0x5C,
        VK_LEFT = 0x25, VK_UP = 0x26, VK_RIGHT = 0x27, VK_DOWN = 0x28;
    public const uint KEYEVENTF_KEYUP = 2;

    const uint PROCESS_QUERY_LIMITED_INFORMATION = 0x1000, TOKEN_QUERY = 8;
    const int TokenElevation = 20, ProcessCommandLineInformation = 60;
    const int DWMWA_EXTENDED_FRAME_BOUNDS = 9, DWMWA_CLOAKED = 14;

    // MARK: - Displays

    [DllImport(User)] public static extern nint MonitorFromWindow(nint hwnd, uint flags);
    [DllImport(User)] public static extern nint MonitorFromPoint(Point pt, uint flags);
    [DllImport(User)] public static extern nint MonitorFromRect(ref Rect rect, uint flags);
    [DllImport(User)] public static extern bool EnumDisplayMonitors(nint hdc, nint clip, MonitorEnumProc proc, nint data);
    [DllImport(User, CharSet = CharSet.Unicode)] public static extern bool GetMonitorInfoW(nint hMon, ref MonitorInfoEx info);
    [DllImport(User, CharSet = CharSet.Unicode)] public static extern bool EnumDisplayDevicesW(string device, uint index, ref DisplayDevice dev, uint flags);
    [DllImport("shcore.dll")] public static extern int GetDpiForMonitor(nint hMon, int type, out uint dpiX, out uint dpiY);
    [DllImport(User)] public static extern uint GetDpiForWindow(nint hwnd);
    [DllImport(User)] public static extern int GetSystemMetrics(int index);

    // MARK: - Processes

    [DllImport(User)] public static extern uint GetWindowThreadProcessId(nint hwnd, out uint pid);
    [DllImport(Kernel)] static extern nint OpenProcess(uint access, bool inherit, uint pid);
    [DllImport(Kernel)] static extern bool CloseHandle(nint handle);
    [DllImport(Kernel, CharSet = CharSet.Unicode)] static extern bool QueryFullProcessImageNameW(nint process, uint flags, char[] name, ref int size);
    [DllImport(Kernel, CharSet = CharSet.Unicode)] static extern int GetApplicationUserModelId(nint process, ref int length, char[] id);
    [DllImport("advapi32.dll")] static extern bool OpenProcessToken(nint process, uint access, out nint token);
    [DllImport("advapi32.dll")] static extern bool GetTokenInformation(nint token, int cls, out int value, int length, out int returned);
    [DllImport("ntdll.dll")] static extern int NtQueryInformationProcess(nint process, int cls, nint info, int length, out int returned);

    /// <summary>The program file, AppUserModelId and elevation of a process.</summary>
    public static Proc Process(uint pid)
    {
        var h = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, pid);
        // A process that cannot be opened (protected, or already exited) reports no path, no
        // AppUserModelId and no elevation.
        if (h == 0) return new Proc(pid, "", null, false);
        try
        {
            var buf = new char[1024];
            int n = buf.Length;
            // On success n comes back as the chars written, without the null. A path longer than
            // the buffer fails and gives "".
            var path = QueryFullProcessImageNameW(h, 0, buf, ref n) ? new string(buf, 0, n) : "";
            // The path call overwrote n with the path length, and this call reads n as the buffer
            // size in chars.
            n = buf.Length;
            // The length given back counts the terminating null.
            string? appId = GetApplicationUserModelId(h, ref n, buf) == 0 ? new string(buf, 0, n - 1) : null;
            var elevated = false;
            if (OpenProcessToken(h, TOKEN_QUERY, out var token))
            {
                // TOKEN_ELEVATION is one 4-byte flag, and nonzero means elevated. A failed query
                // counts as not elevated.
                elevated = GetTokenInformation(token, TokenElevation, out var e, 4, out _) && e != 0;
                CloseHandle(token);
            }
            return new Proc(pid, path, appId, elevated);
        }
        finally { CloseHandle(h); }
    }

    /// <summary>The command line a process was started with, or "" when it cannot be read.</summary>
    public static string CommandLine(uint pid)
    {
        var h = OpenProcess(PROCESS_QUERY_LIMITED_INFORMATION, false, pid);
        if (h == 0) return "";
        try
        {
            // The first call only reports the size needed.
            NtQueryInformationProcess(h, ProcessCommandLineInformation, 0, 0, out var size);
            // Zero means the call failed without reporting a size, so there is nothing to read.
            if (size == 0) return "";
            var buf = Marshal.AllocHGlobal(size);
            try
            {
                if (NtQueryInformationProcess(h, ProcessCommandLineInformation, buf, size, out _) != 0) return "";
                // A UNICODE_STRING: its length in bytes, then, pointer-aligned, the text.
                int bytes = (ushort)Marshal.ReadInt16(buf);
                // The text sits inside buf, so it is copied out here, before the finally frees
                // buf. Buffer follows two ushort lengths, padded to pointer size. Length is in
                // bytes, so 40 bytes give 20 chars.
                return Marshal.PtrToStringUni(Marshal.ReadIntPtr(buf, IntPtr.Size), bytes / 2);
            }
            finally { Marshal.FreeHGlobal(buf); }
        }
        finally { CloseHandle(h); }
    }

    public static bool SelfElevated => Environment.IsPrivilegedProcess;

    // MARK: - Windows

    [DllImport(User, CharSet = CharSet.Unicode)] static extern int GetClassNameW(nint hwnd, char[] name, int max);
    [DllImport(User, CharSet = CharSet.Unicode)] static extern int GetWindowTextLengthW(nint hwnd);
    [DllImport(User, CharSet = CharSet.Unicode)] static extern int GetWindowTextW(nint hwnd, char[] text, int max);

    public static string ClassName(nint hwnd)
    {
        var buf = new char[256];
        // The returned count is 0 on failure, which yields "".
        return new string(buf, 0, GetClassNameW(hwnd, buf, buf.Length));
    }

    public static string Title(nint hwnd)
    {
        // One extra char for the terminating null. The result uses the count actually copied, so a
        // title that grows in between is cut, not overrun.
        var buf = new char[GetWindowTextLengthW(hwnd) + 1];
        return new string(buf, 0, GetWindowTextW(hwnd, buf, buf.Length));
    }

    [DllImport(User)] public static extern bool EnumChildWindows(nint parent, EnumWindowsProc proc, nint lParam);
    [DllImport(User)] public static extern bool EnumWindows(EnumWindowsProc proc, nint lParam);

    [DllImport(User, EntryPoint = "GetWindowLongPtrW")] static extern nint GetWindowLongPtr64(nint hwnd, int index);
    [DllImport(User, EntryPoint = "GetWindowLongW")] static extern int GetWindowLong32(nint hwnd, int index);
    [DllImport(User, EntryPoint = "SetWindowLongPtrW")] static extern nint SetWindowLongPtr64(nint hwnd, int index, nint value);
    [DllImport(User, EntryPoint = "SetWindowLongW")] static extern int SetWindowLong32(nint hwnd, int index, int value);

    // The Ptr forms exist only in 64-bit user32.
    static long WindowLong(nint hwnd, int index) => IntPtr.Size == 8 ? GetWindowLongPtr64(hwnd, index) : GetWindowLong32(hwnd, index);
    /// <summary>
    /// -16 and -20 are GWL_STYLE and GWL_EXSTYLE.
    /// </summary>
    public static long Style(nint hwnd) => WindowLong(hwnd, -16);
    public static long ExStyle(nint hwnd) => WindowLong(hwnd, -20);
    public static nint SetWindowLongPtr(nint hwnd, int index, nint value)
        => IntPtr.Size == 8 ? SetWindowLongPtr64(hwnd, index, value) : SetWindowLong32(hwnd, index, (int)value);

    [DllImport(Dwm)] static extern int DwmGetWindowAttribute(nint hwnd, int attribute, out Rect value, int size);
    [DllImport(Dwm)] static extern int DwmGetWindowAttribute(nint hwnd, int attribute, out int value, int size);
    [DllImport(Dwm)] public static extern int DwmSetWindowAttribute(nint hwnd, int attribute, ref int value, int size);

    /// <summary>A window hidden by the shell (a suspended Store app, another desktop) though "visible".</summary>
    public static bool Cloaked(nint hwnd) => DwmGetWindowAttribute(hwnd, DWMWA_CLOAKED, out int c, 4) == 0 && c != 0;

    /// <summary>The frame as it shows on screen, without the invisible resize borders and shadow.</summary>
    public static Rect Visible(nint hwnd)
    {
        // Falls back to GetWindowRect when DWM has no bounds. That rect includes the invisible
        // borders, so it is larger than the visible frame.
        if (DwmGetWindowAttribute(hwnd, DWMWA_EXTENDED_FRAME_BOUNDS, out Rect r, Marshal.SizeOf<Rect>()) == 0) return r;
        GetWindowRect(hwnd, out r);
        return r;
    }

    [DllImport(User)] public static extern nint GetWindow(nint hwnd, uint cmd);
    [DllImport(User)] public static extern bool IsWindow(nint hwnd);
    [DllImport(User)] public static extern bool IsWindowVisible(nint hwnd);
    [DllImport(User)] public static extern bool IsIconic(nint hwnd);
    [DllImport(User)] public static extern bool IsZoomed(nint hwnd);
    [DllImport(User)] public static extern bool IsHungAppWindow(nint hwnd);
    [DllImport(User)] public static extern bool GetWindowRect(nint hwnd, out Rect rect);
    [DllImport(User)] public static extern bool ShowWindow(nint hwnd, int cmd);
    [DllImport(User, SetLastError = true)] public static extern bool SetWindowPos(nint hwnd, nint after, int x, int y, int w, int h, uint flags);
    [DllImport(User)] public static extern bool GetCursorPos(out Point pt);
    [DllImport(User)] public static extern nint GetForegroundWindow();

    // MARK: - Events, shortcuts and keys

    [DllImport(User)] public static extern nint SetWinEventHook(uint min, uint max, nint module, WinEventProc proc, uint pid, uint thread, uint flags);
    [DllImport(User)] public static extern bool UnhookWinEvent(nint hook);
    /// <summary>
    /// SetWindowLastError lets Marshal.GetLastWin32Error report ERROR_HOTKEY_ALREADY_REGISTERED
    /// when another program holds the combination.
    /// </summary>
    [DllImport(User, SetLastError = true)] public static extern bool RegisterHotKey(nint hwnd, int id, int mods, int vk);
    [DllImport(User, SetLastError = true)] public static extern bool UnregisterHotKey(nint hwnd, int id);
    [DllImport(User)] static extern short GetAsyncKeyState(int vk);

    /// <summary>Is the key held down right now?</summary>
    public static bool KeyDown(int vk) => (GetAsyncKeyState(vk) & 0x8000) != 0;

    /// <summary>
    /// A WH_KEYBOARD_LL callback runs on the installing thread, which must pump messages. It takes
    /// the module from GetModuleHandleW(null).
    /// </summary>
    [DllImport(User, SetLastError = true)] public static extern nint SetWindowsHookExW(int id, LowLevelProc proc, nint module, uint thread);
    [DllImport(Kernel, CharSet = CharSet.Unicode)] public static extern nint GetModuleHandleW(string? name);
    [DllImport(User)] public static extern bool UnhookWindowsHookEx(nint hook);
    [DllImport(User)] public static extern nint CallNextHookEx(nint hook, int code, nint wParam, nint lParam);
    [DllImport(User)] public static extern void keybd_event(byte vk, byte scan, uint flags, UIntPtr extra);
}
