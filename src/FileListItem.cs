using System;
using System.Drawing;

/// <summary>
/// Holds the display fields for one listed file; items sort by a culture-sensitive comparison of
/// SortKey, and comparing with any non-FileListItem object throws an invalid cast.
/// </summary>
public sealed class FileListItem : IComparable
{
    public Icon Icon;
    public Color Color;
    public string Label;
    public string Description;
    public string Folder;
    public string Location;
    public string SortKey;

    public int CompareTo(object obj)
    {
        var objItem = (FileListItem) obj;
        return SortKey.CompareTo(objItem.SortKey);
    }
}
