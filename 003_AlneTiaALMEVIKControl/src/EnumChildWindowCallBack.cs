/*
 * Bool-returning callback type taking a window handle and a pointer-sized argument.
 */
using System;

public delegate bool EnumChildWindowCallBack(IntPtr hwnd, IntPtr lParam);
