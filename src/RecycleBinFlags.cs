/*
 * A flags enum over uint that declares no named values.
 */
using System;

[Flags]
public enum RecycleBinFlags : uint
{
}
