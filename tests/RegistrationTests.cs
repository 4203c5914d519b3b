/*
 * Checks that RegistrySettings stores a serial and reads it back. It also checks that
 * IsRegistryMismatch, MatchesKeyA and MatchesKeyB all return false when no key, or a wrong key, is
 * stored. Each job runs in a new AppDomain against an empty registry folder of its own.
 */
using System;
using Xunit;

public class RegistrationTests
{
    /// <summary>
    /// A fixed drive serial given to the key checks, so the results don't depend on the machine
    /// running the test.
    /// </summary>
    private const string HardDiskValue = "4C1A9E02";

    // Mono keeps the registry in files under MONO_REGISTRY_PATH: the test's own store, so that the
    // machine's registry stays as it was.
    private static string RunWithOwnRegistry(CrossAppDomainDelegate job)
    {
        // Saved first, so the finally block restores the caller's value even when the job throws.
        var previous = Environment.GetEnvironmentVariable("MONO_REGISTRY_PATH");
        Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", NewProcessState.NewFolder());
        try
        {
            return NewProcessState.Run(Environment.CurrentDirectory, job);
        }
        finally
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", previous);
        }
    }

    [Fact]
    public void StoredSerialIsReadBack()
    {
        var result = RunWithOwnRegistry(() =>
        {
            // Read before anything is written. The empty store yields an empty or null value, and
            // either one shows as [] in the report.
            var before = RegistrySettings.ReadRegistryValue();
            RegistrySettings.WriteRegistryValues("SERIAL-1234", "CID-5678");
            NewProcessState.Report("[" + before + "] " + RegistrySettings.ReadRegistryValue());
        });

        Assert.Equal("[] SERIAL-1234", result);
    }

    [Fact]
    public void MachineWithNoKeyIsRefused()
    {
        var result = RunWithOwnRegistry(() => NewProcessState.Report(string.Join(" ",
            RegistrySettings.IsRegistryMismatch(),
            RegistrySettings.MatchesKeyA(HardDiskValue, string.Empty),
            RegistrySettings.MatchesKeyB(HardDiskValue, string.Empty))));

        // string.Join formats each bool as True or False, so all three checks must fail.
        Assert.Equal("False False False", result);
    }

    [Fact]
    public void MachineWithWrongKeyIsRefused()
    {
        var result = RunWithOwnRegistry(() =>
        {
            RegistrySettings.WriteRegistryValues("SERIAL-1234", "WRONG0KEY000");
            NewProcessState.Report(string.Join(" ",
                RegistrySettings.IsRegistryMismatch(),
                RegistrySettings.MatchesKeyA(HardDiskValue, "WRONG0KEY000"),
                RegistrySettings.MatchesKeyB(HardDiskValue, "WRONG0KEY000")));
        });

        Assert.Equal("False False False", result);
    }
}
