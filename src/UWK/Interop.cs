/*
 * Interop types for native code: a source enum, Cdecl callbacks that receive a command pointer or
 * a Command by reference, and a sequential texture struct whose field order must mirror the native
 * layout.
 */
using System;
using System.Runtime.InteropServices;

namespace UWK
{

public enum Source
{
    PLUGIN,
    PROCESS
}

public delegate void LOGCB(String message);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void PROCESSCB(IntPtr pcmd);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void SUCCESSCB (ref Command cmd);
[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
public delegate void ERRORCB(ref Command cmd);
[StructLayout(LayoutKind.Sequential)]
public struct TextureInterop
{
    public int Dirty;
    public IntPtr Pixels;
    public int X;
    public int Y;
    public int Width;
    public int Height;
}
}
