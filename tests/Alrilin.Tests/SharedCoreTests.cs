/*
 * Tests shared helpers: XML and JSON model serializers that round-trip a model whose object-typed
 * property holds a type passed as an extra type; reading FamilyAdditionalData from JSON; the
 * attempt limit and return value of Retry.Do; DirectoryHelper deleting a folder tree and
 * tolerating a missing one; and ErrorLogger appending entries to a file under the roaming
 * application data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Alrilin.Shared.Core;
using Alrilin.Shared.DataContract.RevitPlugin;
using Xunit;

namespace Alrilin.Tests;

public class SharedCoreTests
{
    public class Entry
    {
        public string Key { get; set; }
        public List<string> Values { get; set; }
        /// <summary>
        /// Part is declared as object, so a serializer can only restore a Part through the extra
        /// types it is given.
        /// </summary>
        public object Part { get; set; }
    }

    public class Part
    {
        public string Name { get; set; }
    }

    [Fact]
    public void ModelSerializersWriteAModelAndReadItBackWithItsExtraTypes()
    {
        var file = Path.GetTempFileName();
        var serializer = new XmlModelSerializer();
        var extraTypes = new[] { typeof(Part) };

        // The same temp file is overwritten first by XML and then by JSON.
        serializer.SerializeObject(new Entry { Key = "A", Values = new List<string> { "1", "2" }, Part = new Part { Name = "P" } }, extraTypes, file);
        var entry = serializer.DeSerializeObject<Entry>(file, extraTypes);

        Assert.Equal("A", entry.Key);
        Assert.Equal(new[] { "1", "2" }, entry.Values);
        Assert.Equal("P", ((Part)entry.Part).Name);

        // Values is left unset for JSON, and only the nested Part is checked.
        new JsonModelSerializer().SerializeObject(new Entry { Key = "B", Part = new Part { Name = "Q" } }, extraTypes, file);
        entry = new JsonModelSerializer().DeSerializeObject<Entry>(file, extraTypes);
        Assert.Equal("Q", ((Part)entry.Part).Name);
        File.Delete(file);
    }

    [Fact]
    public void JsonModelSerializerReadsTheDataBesideAFamily()
    {
        var file = Path.GetTempFileName();
        File.WriteAllText(file, """
            {"ProductDetailUrl":"https://vendor.example/detail","ProductImageUrl":"https://vendor.example/image.png",
             "SystemNames":["Optipress-Aquaplus"],"Media":["Wasser","Gas"]}
            """);

        // The URL strings become Uri values and the JSON arrays become string collections.
        var data = new JsonModelSerializer().DeSerializeObject<FamilyAdditionalData>(file);

        Assert.Equal(new Uri("https://vendor.example/detail"), data.ProductDetailUrl);
        Assert.Equal(new Uri("https://vendor.example/image.png"), data.ProductImageUrl);
        Assert.Equal(new[] { "Optipress-Aquaplus" }, data.SystemNames);
        Assert.Equal(new[] { "Wasser", "Gas" }, data.Media);
        File.Delete(file);
    }

    [Fact]
    public void RetryGivesUpAfterTheMaximumAttemptsAndReturnsTheValueOnSuccess()
    {
        var attempts = 0;
        var error = Assert.Throws<AggregateException>(() =>
            Retry.Do(() => throw new IOException("attempt " + ++attempts), TimeSpan.Zero, 3));
        Assert.Equal(3, attempts);
        Assert.Equal(new[] { "attempt 1", "attempt 2", "attempt 3" }, error.InnerExceptions.Select(e => e.Message));

        attempts = 0;
        // The first call throws because 1 < 2, the second returns "done", and no third attempt
        // follows.
        var value = Retry.Do(() => ++attempts < 2 ? throw new IOException() : "done", TimeSpan.Zero, 3);
        Assert.Equal("done", value);
        Assert.Equal(2, attempts);
    }

    [Fact]
    public void DirectoryHelperDeletesAFolderWithFilesAndReturnsForAMissingOne()
    {
        var folder = Directory.CreateTempSubdirectory().FullName;
        Directory.CreateDirectory(Path.Combine(folder, "sub"));
        File.WriteAllText(Path.Combine(folder, "sub", "a.txt"), "a");

        // The folder holds a subfolder with a file, so deletion has to be recursive.
        DirectoryHelper.DeleteDirectoryAndWait(folder, TimeSpan.Zero);
        Assert.False(Directory.Exists(folder));

        // The folder is already gone, and both calls, with no wait and with a one-second wait,
        // must return without throwing.
        DirectoryHelper.DeleteDirectoryAndWait(folder, TimeSpan.Zero);
        DirectoryHelper.DeleteDirectoryAndWait(folder, TimeSpan.FromSeconds(1));
    }

    [Fact]
    public void ErrorLoggerAppendsADatedEntry()
    {
        // A fresh GUID gives an empty log folder, so only this test's two entries are counted.
        var nameSpace = "Alrilin.Tests." + Guid.NewGuid();
        var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), nameSpace);
        var logger = new ErrorLogger();

        logger.WriteExceptionText(nameSpace, "first");
        logger.WriteExceptionText(nameSpace, "second");

        var lines = File.ReadAllLines(Path.Combine(folder, "ErrorLog.txt"));
        // Each call adds two lines, a date and then the text, so two calls give four lines with
        // the second date at index 2.
        Assert.Equal(4, lines.Length);
        Assert.True(DateTime.TryParse(lines[0], out _));
        Assert.Equal("first", lines[1]);
        Assert.Equal("second", lines[3]);
        Directory.Delete(folder, true);
    }
}
