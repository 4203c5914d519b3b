/*
 * A serializable rule holding a file pattern, a group name and an enabled flag, all set by the
 * constructor.
 */
using System;

[Serializable]
public sealed class FileTypeRule
{
    public string Pattern;
    public string Group;
    public bool Enabled;

    public FileTypeRule(string pattern, string group, bool enabled)
    {
        Pattern = pattern;
        Group = group;
        Enabled = enabled;
    }
}
