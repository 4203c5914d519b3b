using System;
using System.IO;

// The library in use, on the folders given: the scan settings, a copy sent to the recycle bin, and
// whether this machine is registered.
internal static class Program
{
    private static int Main(string[] args)
    {
        if (args.Length != 2)
        {
            Console.Error.WriteLine("usage: Example.exe SOURCE-FOLDER DESTINATION-FOLDER");
            return 2;
        }

        var settings = ScanSettings.Current;
        Console.WriteLine("Default file types: " + settings.FileTypes.Count + ", skip folders: " + settings.SkipFolders.Count);
        ScanSettings.Save();

        Console.WriteLine("Copy: " + FileOperations.CopyFiles(args[0], args[1], false, true));
        var copy = Path.Combine(args[1], Path.GetFileName(args[0].TrimEnd('/', '\\')));
        Console.WriteLine("Delete the copy with undo: " + FileOperations.DeleteWithUndo(ref copy, false));
        RecycleBin.EmptyRecycleBin();
        Console.WriteLine("Recycle bin emptied");
        Console.WriteLine("Registered: " + (RegistrySettings.IsRegistryMismatch() ? "yes" : "no"));
        return 0;
    }
}
