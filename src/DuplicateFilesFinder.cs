/*
 * Serializable settings types: list types for file-type and skip-folder rules, single-value enums
 * for delete type and scan mode, and an empty drives class.
 */
using System;
using System.Collections.Generic;

namespace DuplicateFilesFinder
{
    [Serializable]
    public sealed class DupFileTypes : List<FileTypeRule>
    {
    }

    [Serializable]
    public sealed class DupSkipFolders : List<SkipFolderRule>
    {
    }

    [Serializable]
    public enum DupDeleteType
    {
        Recycle
    }

    [Serializable]
    public enum ScanMode
    {
        ScanAllFiles
    }

    [Serializable]
    public sealed class SelectedDrives
    {
    }
}
