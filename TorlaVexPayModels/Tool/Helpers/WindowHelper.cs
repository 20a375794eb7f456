/*
 * Gets a WPF window's Win32 handle, which is IntPtr.Zero until the window's native window exists.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace TorlaVex.Tool.Helpers
{
    public static class WindowHelper
    {
        /// <summary>
        /// 获取窗口句柄
        /// </summary>
        public static IntPtr GetHandle(Window window)
        {
            return new WindowInteropHelper(window).Handle;
        }
    }
}
