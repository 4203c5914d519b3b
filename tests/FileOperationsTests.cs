/*
 * Runs FileOperations copy, move and delete, and RecycleBin emptying, on small folder trees built
 * under a fresh temporary root. Each test points XDG_DATA_HOME at root/data, so items sent to the
 * recycle bin appear under root/data/Trash/files. Dispose restores the variable and removes the
 * root. The last argument of CopyFiles and MoveFiles picks whether the source folder itself or
 * only its entries arrive in the destination. The tests expect 0 on success and a nonzero result
 * for a missing source.
 */
using System;
using System.IO;
using Xunit;

public class FileOperationsTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets its own folder and no files
    /// are shared between tests.
    /// </summary>
    private readonly string root = NewProcessState.NewFolder();
    /// <summary>
    /// Read before the constructor changes the variable, so Dispose can put it back; a null value
    /// leaves the variable unset again.
    /// </summary>
    private readonly string previousDataHome = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
    private readonly string bin;

    public FileOperationsTests()
    {
        // The shell32 stand-in keeps its recycle bin under XDG_DATA_HOME.
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(root, "data"));
        // Deleted items are expected here under their own names.
        bin = Path.Combine(root, "data", "Trash", "files");
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", previousDataHome);
        // A recursive delete, which also removes the recycle bin folder the test created.
        Directory.Delete(root, true);
    }

    /// <summary>
    /// Builds name/a.txt holding alpha and name/sub/b.txt holding beta, so both top-level and
    /// nested files get checked.
    /// </summary>
    private string MakeFolder(string name)
    {
        var folder = Path.Combine(root, name);
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "a.txt"), "alpha");
        File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "beta");
        return folder;
    }

    [Fact]
    public void CopyTakesTheFolderOrItsEntries()
    {
        var source = MakeFolder("src");
        var whole = Path.Combine(root, "whole");
        var entries = Path.Combine(root, "entries");

        // With true the folder itself is copied, so b.txt lands at whole/src/sub/b.txt. With false
        // only its entries are copied, giving entries/a.txt.
        Assert.Equal(0, FileOperations.CopyFiles(source, whole, false, true));
        Assert.Equal(0, FileOperations.CopyFiles(source, entries, false, false));

        Assert.Equal("beta", File.ReadAllText(Path.Combine(whole, "src", "sub", "b.txt")));
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(entries, "a.txt")));
        Assert.Equal("beta", File.ReadAllText(Path.Combine(entries, "sub", "b.txt")));
        // Copying leaves the source in place.
        Assert.True(File.Exists(Path.Combine(source, "sub", "b.txt")));
    }

    [Fact]
    public void MoveTakesTheFolderOrItsEntries()
    {
        var first = MakeFolder("first");
        var second = MakeFolder("second");
        var whole = Path.Combine(root, "whole");
        var entries = Path.Combine(root, "entries");

        // With true the whole first folder goes. With false only the entries move, and the empty
        // second folder is left behind.
        Assert.Equal(0, FileOperations.MoveFiles(first, whole, false, true));
        Assert.Equal(0, FileOperations.MoveFiles(second, entries, false, false));

        Assert.False(Directory.Exists(first));
        Assert.Equal("beta", File.ReadAllText(Path.Combine(whole, "first", "sub", "b.txt")));
        Assert.Empty(Directory.GetFileSystemEntries(second));
        Assert.Equal("alpha", File.ReadAllText(Path.Combine(entries, "a.txt")));
    }

    [Fact]
    public void DeleteWithUndoSendsToTheRecycleBinAndEmptyingClearsIt()
    {
        var folder = MakeFolder("old");
        var file = Path.Combine(root, "old.txt");
        File.WriteAllText(file, "gone");

        // Both a folder and a single file go through the same call, which takes the path by ref.
        Assert.Equal(0, FileOperations.DeleteWithUndo(ref folder, false));
        Assert.Equal(0, FileOperations.DeleteWithUndo(ref file, false));

        Assert.False(Directory.Exists(Path.Combine(root, "old")));
        Assert.False(File.Exists(Path.Combine(root, "old.txt")));
        // In the bin the folder keeps its name and its inner layout.
        Assert.Equal("beta", File.ReadAllText(Path.Combine(bin, "old", "sub", "b.txt")));
        Assert.Equal("gone", File.ReadAllText(Path.Combine(bin, "old.txt")));

        RecycleBin.EmptyRecycleBin();

        // The files folder must still exist, because GetFileSystemEntries throws on a missing
        // folder; only its entries are gone.
        Assert.Empty(Directory.GetFileSystemEntries(bin));
    }

    [Fact]
    public void DeleteNoUndoRemovesForGood()
    {
        var folder = MakeFolder("old");

        Assert.Equal(0, FileOperations.DeleteNoUndo(ref folder, false));

        Assert.False(Directory.Exists(Path.Combine(root, "old")));
        // No Trash folder is created at all, so nothing went to the bin.
        Assert.False(Directory.Exists(bin));
    }

    [Fact]
    public void MissingSourceIsReported()
    {
        var missing = Path.Combine(root, "missing");

        // Neither delete nor copy may report success for a path that doesn't exist.
        Assert.NotEqual(0, FileOperations.DeleteNoUndo(ref missing, false));
        Assert.NotEqual(0, FileOperations.CopyFiles(missing, Path.Combine(root, "dst"), false, true));
    }
}
