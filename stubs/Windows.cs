// Stand-in for the Windows API calls and the C runtime exit that Module1 makes and that no library
// here exports: file attributes, the last error, message texts, loading a library and finding a
// function in it, the ANSI code page, and _cexit.
using System;
using System.IO;
using System.Runtime.InteropServices;

internal partial class Module1
{
    static uint last_error;

    // GetFileAttributesA
    public static unsafe uint GetFileAttributesA(sbyte* p0) // GetFileAttributesA(char const *)
    {
        string path = new string(p0);
        if (Directory.Exists(path) || File.Exists(path))
        {
            // The attributes as the file system gives them: 16 for a folder, 128 (normal) alone
            // for a plain file.
            return (uint)File.GetAttributes(path);
        }

        // 2: the file is missing, 3: its folder is.
        last_error = Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(path))) ? 2u : 3u;
        return uint.MaxValue;
    }

    // GetLastError
    public static uint GetLastError() // GetLastError()
    {
        return last_error;
    }

    // FormatMessageA
    public static unsafe uint FormatMessageA(uint p0, void* p1, uint p2, uint p3, sbyte* p4, uint p5, sbyte** p6) // FormatMessageA(unsigned int,void const *,unsigned int,unsigned int,char *,unsigned int,char * *)
    {
        byte[] text = System.Text.Encoding.UTF8.GetBytes(Marshal.GetPInvokeErrorMessage((int)p2));
        uint n = (uint)Math.Min(text.Length, (int)p5 - 1);
        Marshal.Copy(text, 0, (nint)p4, (int)n);
        p4[n] = 0;
        return n;
    }

    // LoadLibraryA
    public static unsafe HINSTANCE__* LoadLibraryA(sbyte* p0) // LoadLibraryA(char const *)
    {
        if (NativeLibrary.TryLoad(new string(p0), out nint handle))
        {
            return (HINSTANCE__*)handle;
        }

        last_error = 126;
        return null;
    }

    public static unsafe void* GetProcAddress(HINSTANCE__* p0, sbyte* p1)
    {
        NativeLibrary.TryGetExport((nint)p0, new string(p1), out nint address);
        return (void*)address;
    }

    // GetACP
    public static uint GetACP() // GetACP()
    {
        return (uint)System.Globalization.CultureInfo.CurrentCulture.TextInfo.ANSICodePage;
    }

    // _cexit
    public static void _cexit() // _cexit()
    {
        // Nothing of the C runtime is buffered here.
    }
}
