/*
 * A serializable rule holding one folder path given to the constructor.
 */
using System;

[Serializable]
public sealed class SkipFolderRule
{
    public string Folder;

    public SkipFolderRule(string folder)
    {
        Folder = folder;
    }
}
