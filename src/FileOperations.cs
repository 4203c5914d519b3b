using System;
using System.Runtime.InteropServices;

/// <summary>
/// Wraps the shell's SHFileOperation to copy, move and delete files by filling one shared static
/// struct and returning the shell's result code, which is zero on success. Copy and move first
/// create the destination folder, process pending window messages, cut one trailing character from
/// each path when it ends with a stored string, and append one of two stored suffixes to the
/// source. The delete methods append a stored suffix to the source and write it back through the
/// ref argument. The flag values differ only in whether the progress dialog appears and whether
/// deletes are undoable.
/// </summary>
public sealed class FileOperations
{
    /// <summary>
    /// This struct is shared by every call, so fields set by one call stay in place for the next,
    /// such as DestinationPath after a delete. Calls must not overlap.
    /// </summary>
    private static FileOpStruct FileOp;

    [DllImport("shell32.dll", EntryPoint = "SHFileOperationA", CharSet = CharSet.Ansi, SetLastError = true, ExactSpelling = true)]
    private static extern int SHFileOperation(ref FileOpStruct lpFileOp);

    public static short CopyFiles(string strSource, string strDestination, bool bAllowDialog, bool bDeleteSource)
    {
        if (!System.IO.Directory.Exists(strDestination))
            System.IO.Directory.CreateDirectory(strDestination);

        // Processes queued window messages before the shell call starts.
        System.Windows.Forms.Application.DoEvents();
        // Remove takes off only the last character, whatever the length of the stored string.
        if (strSource.EndsWith(StringResources.GetString(1424029184)))
            strSource = strSource.Remove(strSource.Length - 1, 1);
        if (strDestination.EndsWith(StringResources.GetString(1424029184)))
            strDestination = strDestination.Remove(strDestination.Length - 1, 1);


        FileOp.AnyOperationsAborted = true;
        // Function 2 is the shell's copy operation; MoveFiles uses 1 and both delete methods use
        // 3.
        FileOp.Function = 2;

        // bDeleteSource decides which of the two stored suffixes is appended to the source path.
        if (bDeleteSource)
            FileOp.SourcePath = strSource + StringResources.GetString(1424029192);
        else
            FileOp.SourcePath = strSource + StringResources.GetString(1424029232);

        FileOp.DestinationPath = strDestination;

        // 0x410 combines no-confirmation (0x10) with no-error-UI (0x400); 0x414 also adds silent
        // (0x4), which hides the progress dialog.
        if (bAllowDialog)
            FileOp.Flags = 0x410;
        else
            FileOp.Flags = 0x414;

        // The shell's int result is narrowed to short; zero means success.
        return (short) SHFileOperation(ref FileOp);
    }

    public static short DeleteWithUndo(ref string strSource, bool bAllowDialog)
    {
        // strSource is passed by ref, so the caller's variable keeps the suffix, and passing the
        // same variable twice appends it twice.
        strSource = strSource + StringResources.GetString(1424029192);
        FileOp.AnyOperationsAborted = true;
        FileOp.Function = 3;
        FileOp.SourcePath = strSource;
        // Adds allow-undo (0x40) to the copy flags, so 0x450 and 0x454 send the items to the
        // recycle bin.
        if (bAllowDialog)
            FileOp.Flags = 0x450;
        else
            FileOp.Flags = 0x454;
        return (short) SHFileOperation(ref FileOp);
    }


    public static short DeleteNoUndo(ref string strSource, bool bAllowDialog)
    {
        strSource = strSource + StringResources.GetString(1424029192);
        FileOp.AnyOperationsAborted = true;
        FileOp.Function = 3;
        FileOp.SourcePath = strSource;
        // Same flags as the copy without 0x40, so the shell deletes the items permanently.
        if (bAllowDialog)
            FileOp.Flags = 0x410;
        else
            FileOp.Flags = 0x414;

        return (short) SHFileOperation(ref FileOp);
    }


    public static short MoveFiles(string strSource, string strDestination, bool bAllowDialog,
        bool bDeleteSource)
    {
        if (!System.IO.Directory.Exists(strDestination))
            System.IO.Directory.CreateDirectory(strDestination);

        System.Windows.Forms.Application.DoEvents();
        if (strSource.EndsWith(StringResources.GetString(1424029184)))
            strSource = strSource.Remove(strSource.Length - 1, 1);
        if (strDestination.EndsWith(StringResources.GetString(1424029184)))
            strDestination = strDestination.Remove(strDestination.Length - 1, 1);


        FileOp.AnyOperationsAborted = true;

        // Function 1 is the shell's move; every other step matches CopyFiles.
        FileOp.Function = 1;

        if (bDeleteSource)
            FileOp.SourcePath = strSource + StringResources.GetString(1424029192);
        else
            FileOp.SourcePath = strSource + StringResources.GetString(1424029232);

        FileOp.DestinationPath = strDestination;

        if (bAllowDialog)
            FileOp.Flags = 0x410;
        else
            FileOp.Flags = 0x414;

        return (short) SHFileOperation(ref FileOp);
    }

    /// <summary>
    /// Marshalled by value with ANSI strings to suit the entry point ending in A; the order of the
    /// fields must follow the shell's structure.
    /// </summary>
    private struct FileOpStruct
    {
        public int Handle;
        public int Function;
        public string SourcePath;
        public string DestinationPath;
        public short Flags;
        public bool AnyOperationsAborted;
        public int NameMappings;
        public string ProgressTitle;
    }
}
