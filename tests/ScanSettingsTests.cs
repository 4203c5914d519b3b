/*
 * Checks ScanSettings.Current in a new AppDomain working from an empty folder. The first test
 * checks the defaults; the second checks that what Save writes is read on the next start.
 */
using System.IO;
using Xunit;

public class ScanSettingsTests
{
    [Fact]
    public void FirstStartHoldsTheDefaults()
    {
        var result = NewProcessState.Run(NewProcessState.NewFolder(), () =>
        {
            var settings = ScanSettings.Current;
            NewProcessState.Report(string.Join(" ", settings.FileTypes.Count, settings.SkipFolders.Count,
                settings.DeleteType, settings.Mode,
                settings.FileTypes.TrueForAll(rule => rule.Enabled && rule.Pattern.Length > 0 && rule.Group.Length > 0),
                settings.SkipFolders.TrueForAll(rule => rule.Folder.Length > 0)));
        });

        // The defaults are 34 file-type rules and 5 skip folders, all enabled and non-empty, with
        // Recycle and ScanAllFiles.
        Assert.Equal("34 5 Recycle ScanAllFiles True True", result);
    }

    [Fact]
    public void SavedSettingsAreReadOnTheNextStart()
    {
        var folder = NewProcessState.NewFolder();
        NewProcessState.Run(folder, () =>
        {
            ScanSettings.Current.StartFolder = "/home/user/photos";
            ScanSettings.Current.FileTypes.RemoveAt(0);
            ScanSettings.Save();
        });
        // Save writes exactly one file into the working folder.
        Assert.Single(Directory.GetFiles(folder));

        var result = NewProcessState.Run(folder, () =>
            NewProcessState.Report(ScanSettings.Current.StartFolder + " " + ScanSettings.Current.FileTypes.Count + " " +
                                   ScanSettings.Current.SkipFolders.Count));

        // The second start reads that file: the changed start folder, 34 - 1 = 33 file types, and
        // skip folders unchanged.
        Assert.Equal("/home/user/photos 33 5", result);
    }
}
