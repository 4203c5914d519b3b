using System;
using System.Runtime.InteropServices;

/// <summary>
/// Empties the recycle bin of every drive, since the root path is null, with no flags set; any
/// exception and the returned result are discarded.
/// </summary>
public sealed class RecycleBin
{
    [DllImport("Shell32.dll", EntryPoint = "SHEmptyRecycleBin", CharSet = CharSet.Unicode)]
    private static extern uint SHEmptyRecycleBin(IntPtr hwnd, string pszRootPath, RecycleBinFlags dwFlags);

    public static void EmptyRecycleBin()
    {
        try
        {
            SHEmptyRecycleBin(IntPtr.Zero, null, 0);
        }
        catch
        {
        }
    }
}
