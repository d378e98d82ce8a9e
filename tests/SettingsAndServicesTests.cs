/*
 * Checks the settings store and the static DataLogServices helpers: registry defaults and writes,
 * help topics from error codes, splitting validation messages, and formatting change records.
 */
using System;
using System.Linq;
using Logix5000.DataLog.ViewModel;
using Xunit;

public class SettingsAndServicesTests
{
    [Fact]
    public void RegistryKeepsOpenConfigurationOnCreateAndHasDefaults()
    {
        // A unique key under the current user keeps the test away from real settings, and the key
        // is deleted at the end.
        string key = @"Software\DataLogViewModelTests\" + Guid.NewGuid().ToString("N");
        var registry = new DataLogRegistry(key);
        // With an empty key the three reads return their defaults: true, true and false.
        Assert.True(registry.ReadOpenConfigOnCreate());
        Assert.True(registry.ReadEnableTranslationViewer());
        Assert.False(registry.ReadUseMockDatabase());

        // Writing one value leaves the others at their defaults.
        registry.WriteOpenConfigOnCreate(false);
        Assert.False(registry.ReadOpenConfigOnCreate());
        Assert.False(registry.ReadUseMockDatabase());
        registry.WriteOpenConfigOnCreate(true);
        Assert.True(registry.ReadOpenConfigOnCreate());
        Microsoft.Win32.Registry.CurrentUser.DeleteSubKeyTree(key);
    }

    [Fact]
    public void HelpTopicComesFromTheErrorCode()
    {
        Assert.Equal("82296", DataLogServices.GetHelpTopicIdFromHresult(unchecked((int)0x8004200A)));
        Assert.Equal("78448", DataLogServices.GetHelpTopicIdFromHresult(0x80043692u));
        // A code with no mapping gives an empty topic.
        Assert.Equal(string.Empty, DataLogServices.GetHelpTopicIdFromHresult(-1));
    }

    [Fact]
    public void ValidationMessageSplitsAtTheLastSeparator()
    {
        // Only the last semicolon splits; a message without one has an empty second part, and
        // whitespace alone yields two empty parts.
        Assert.Equal(Tuple.Create("a;b", "c"), DataLogServices.SplitValidationMessage("a;b;c"));
        Assert.Equal(Tuple.Create("plain", string.Empty), DataLogServices.SplitValidationMessage("plain"));
        Assert.Equal(Tuple.Create(string.Empty, string.Empty), DataLogServices.SplitValidationMessage(" "));
    }

    [Fact]
    public void BytesDecodeAndChangeRecordsFormat()
    {
        var name = new Logix5000DataLogInterop.ChangeObj(Logix5000DataLogInterop.ChangeType.Update, 10, "DataLog", "Name", "Log");
        name.Nested = new Logix5000DataLogInterop.ChangeObj(Logix5000DataLogInterop.ChangeType.Update, 10, "DataLogValidator", "NameErrorCode", unchecked((int)0x8004200A));
        Assert.Equal("Log", DataLogServices.ByteToStringHelper(name.Value));
        // ToEnumerable yields the record and its nested record, two in all.
        Assert.Equal(2, DataLogServices.ToEnumerable(name).Count());
        Assert.EndsWith("==> \"Name\" = Log", DataLogServices.ChangeObjToString(name));
        // Integer values are shown in upper-case hex.
        Assert.EndsWith("= 8004200A", DataLogServices.ChangeObjToString(name.Nested));
        // A null byte array reads as 0.
        Assert.Equal(0, DataLogServices.ByteToIntHelper(null));
    }
}
