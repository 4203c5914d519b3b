/*
 * Sorts three FileListItem objects with Array.Sort and checks the label order that results.
 */
using Xunit;

public class FileListItemTests
{
    [Fact]
    public void ItemsSortBySortKey()
    {
        var items = new[]
        {
            new FileListItem { Label = "c", SortKey = "2|b.jpg" },
            new FileListItem { Label = "a", SortKey = "1|c.jpg" },
            new FileListItem { Label = "b", SortKey = "1|d.jpg" }
        };

        System.Array.Sort(items);

        // By SortKey the order is 1|c.jpg, 1|d.jpg, 2|b.jpg, so the labels read a, b, c.
        Assert.Equal(new[] { "a", "b", "c" }, System.Array.ConvertAll(items, item => item.Label));
    }
}
