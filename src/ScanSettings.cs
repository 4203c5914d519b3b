using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

/// <summary>
/// Holds the scan options (file types, skipped folders, delete mode, start folder, scan mode and
/// drives) as one process-wide instance in Current, loaded when the type is first used. Loading
/// reads the settings file with BinaryFormatter. If the file is missing or cannot be read, a fresh
/// instance is filled with default file-type and skip-folder rules. Save writes Current back over
/// the same file. Custom serialization stores each field under a stored string key, so the
/// deserializing constructor must read exactly the keys and types that GetObjectData writes.
/// </summary>
[Serializable]
public sealed class ScanSettings : ISerializable
{
    #region Declarations

    /// <summary>
    /// Replaced by the loaded instance only when loading succeeds. Callers change this instance
    /// directly and call Save to keep the changes.
    /// </summary>
    public static ScanSettings Current;

    /// <summary>
    /// Set once in the static constructor and used both when loading and in Save.
    /// </summary>
    private static readonly string strSettingsFilename;

    /// <summary>
    /// Field initialisers run for both constructors, so a deserialized instance briefly holds fresh
    /// empty collections before the stored ones replace them.
    /// </summary>
    public DuplicateFilesFinder.DupFileTypes FileTypes = new DuplicateFilesFinder.DupFileTypes();
    public DuplicateFilesFinder.DupSkipFolders SkipFolders = new DuplicateFilesFinder.DupSkipFolders();

    public DuplicateFilesFinder.DupDeleteType DeleteType = DuplicateFilesFinder.DupDeleteType.Recycle;

    public string StartFolder = string.Empty;

    public DuplicateFilesFinder.ScanMode Mode = DuplicateFilesFinder.ScanMode.ScanAllFiles;

    public DuplicateFilesFinder.SelectedDrives Drives = new DuplicateFilesFinder.SelectedDrives();

    #endregion

    #region Constructors

    /// <summary>
    /// Keeps the field defaults; the static constructor uses it before deciding whether to add
    /// default rules.
    /// </summary>
    public ScanSettings()
    {
    }

    /// <summary>
    /// BinaryFormatter calls this constructor. GetValue throws when a key written by GetObjectData
    /// is missing, and the static constructor then falls back to defaults.
    /// </summary>
    public ScanSettings(SerializationInfo si, StreamingContext context)
    {
        FileTypes = (DuplicateFilesFinder.DupFileTypes) si.GetValue(StringResources.GetString(1424028199),
            typeof(DuplicateFilesFinder.DupFileTypes));
        SkipFolders = (DuplicateFilesFinder.DupSkipFolders) si.GetValue(StringResources.GetString(1424028628),
            typeof(DuplicateFilesFinder.DupSkipFolders));
        DeleteType = (DuplicateFilesFinder.DupDeleteType) si.GetValue(StringResources.GetString(1424028623),
            typeof(DuplicateFilesFinder.DupDeleteType));
        // Read with GetString because GetObjectData writes this entry as typeof(string).
        StartFolder = si.GetString(StringResources.GetString(1424028667));
        Mode = (DuplicateFilesFinder.ScanMode) si.GetValue(StringResources.GetString(1424028575),
            typeof(DuplicateFilesFinder.ScanMode));
        Drives = (DuplicateFilesFinder.SelectedDrives) si.GetValue(StringResources.GetString(1424028544),
            typeof(DuplicateFilesFinder.SelectedDrives));
    }

    /// <summary>
    /// Runs once, before the first use of any static member, so every reader of Current sees either
    /// the loaded instance or the default one.
    /// </summary>
    static ScanSettings()
    {
        strSettingsFilename = StringResources.GetString(1424028579);
        // Assigned before any file access, so Current is never null even when deserialization
        // fails.
        Current = new ScanSettings();
        if (File.Exists(strSettingsFilename))
            try
            {
                using (var input = File.Open(strSettingsFilename, FileMode.Open))
                {
                    var formatter = new BinaryFormatter();
                    // Current is reassigned only after Deserialize returns, so on failure the
                    // catch still works on the fresh instance and never on partial data.
                    Current = (ScanSettings) formatter.Deserialize(input);
                }
            }
            catch (Exception)
            {
                // Defaults are added only on failure or when the file is missing; a file that
                // loads keeps its own lists, even if they are empty.
                Current.AddDefaultFileTypes();
                Current.AddDefaultSkipFolders();
            }
        else
        {
            Current.AddDefaultFileTypes();
            Current.AddDefaultSkipFolders();
        }
    }

    #endregion

    #region ISerializable Members

    /// <summary>
    /// Writes six entries. A new field needs a matching read in the deserializing constructor;
    /// files saved before that change would then fail to load and reset to defaults.
    /// </summary>
    public void GetObjectData(SerializationInfo si, StreamingContext context)
    {
        si.AddValue(StringResources.GetString(1424028199), FileTypes,
            typeof(DuplicateFilesFinder.DupFileTypes));
        si.AddValue(StringResources.GetString(1424028628), SkipFolders, typeof(DuplicateFilesFinder.DupSkipFolders));
        si.AddValue(StringResources.GetString(1424028623), DeleteType,
            typeof(DuplicateFilesFinder.DupDeleteType));
        si.AddValue(StringResources.GetString(1424028667), StartFolder, typeof(string));
        si.AddValue(StringResources.GetString(1424028575), Mode, typeof(DuplicateFilesFinder.ScanMode));
        si.AddValue(StringResources.GetString(1424028544), Drives,
            typeof(DuplicateFilesFinder.SelectedDrives));
    }

    #endregion

    /// <summary>
    /// FileMode.Create truncates an existing file before writing, and any exception propagates to
    /// the caller.
    /// </summary>
    public static void Save()
    {
        using (var output = File.Open(strSettingsFilename, FileMode.Create))
        {
            var formatter = new BinaryFormatter();
            formatter.Serialize(output, Current);
        }
    }

    /// <summary>
    /// Adds 34 rules. Each is built from two stored strings and true, and many rules share the same
    /// second string.
    /// </summary>
    private void AddDefaultFileTypes()
    {
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028484),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028519),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028522),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028446),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028418),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028470),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028474),
            StringResources.GetString(1424028488), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028462),
            StringResources.GetString(1424028882), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028919),
            StringResources.GetString(1424028923), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028906),
            StringResources.GetString(1424028923), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028830),
            StringResources.GetString(1424028923), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028802),
            StringResources.GetString(1424028923), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028854),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028841),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028764),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028736),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028788),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028792),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028781),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028688),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028676),
            StringResources.GetString(1424028858), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028681),
            StringResources.GetString(1424028733), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028713),
            StringResources.GetString(1424029149), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029132),
            StringResources.GetString(1424029168), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029162),
            StringResources.GetString(1424029086), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029065),
            StringResources.GetString(1424029117), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029099),
            StringResources.GetString(1424029023), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029007),
            StringResources.GetString(1424029043), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029037),
            StringResources.GetString(1424029043), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028945),
            StringResources.GetString(1424029043), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028933),
            StringResources.GetString(1424028937), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424028963),
            StringResources.GetString(1424029399), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029386),
            StringResources.GetString(1424029438), true));
        FileTypes.Add(new FileTypeRule(StringResources.GetString(1424029342),
            StringResources.GetString(1424029314), true));
    }

    /// <summary>
    /// Adds five skip-folder rules from stored strings; it runs only together with
    /// AddDefaultFileTypes, when no settings were loaded.
    /// </summary>
    private void AddDefaultSkipFolders()
    {
        SkipFolders.Add(new SkipFolderRule(StringResources.GetString(1424029362)));
        SkipFolders.Add(new SkipFolderRule(StringResources.GetString(1424029345)));
        SkipFolders.Add(new SkipFolderRule(StringResources.GetString(1424029262)));
        SkipFolders.Add(new SkipFolderRule(StringResources.GetString(1424029287)));
        SkipFolders.Add(new SkipFolderRule(StringResources.GetString(1424029202)));
    }
}
