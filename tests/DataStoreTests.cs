/*
 * Checks how DataStore.Load and Save treat the data file and its backup in a private temp folder.
 * A first run writes defaults, and a saved child loads back whole. A damaged main file falls back
 * to the backup and keeps the broken text in an archive, two damaged files give fresh defaults,
 * and an older save is mapped to the current fields. Each test instance points XDG_DATA_HOME at
 * its own root in the constructor and deletes that root in Dispose.
 */
using System;
using System.IO;
using System.Linq;
using Xunit;

namespace DaugybosSala;

/// <summary>
/// All DataStore tests stay in this class: XDG_DATA_HOME, which points the data folder at a temp
/// folder, is process-wide, and xunit runs one class's tests one after another.
/// </summary>
public sealed class DataStoreTests : IDisposable
{
    /// <summary>
    /// The GUID keeps each test instance's folder apart from other runs.
    /// </summary>
    private readonly string root = Path.Combine(Path.GetTempPath(), "daugybos-" + Guid.NewGuid().ToString("N"));

    public DataStoreTests()
    {
        Directory.CreateDirectory(root);
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", root);
    }

    /// <summary>
    /// The folder and file names the store is expected to use under the data root.
    /// </summary>
    private string Folder => Path.Combine(root, "DaugybosSala");

    private string MainFile => Path.Combine(Folder, "duomenys.json");

    private string BackupFile => Path.Combine(Folder, "duomenys.backup.json");

    public void Dispose()
    {
        Directory.Delete(root, recursive: true);
    }

    [Fact]
    public void FirstRunWritesDefaultsAndBackupWithPin1234()
    {
        var data = DataStore.Load();

        Assert.Null(DataStore.StartupMessage);
        Assert.Equal(new[] { 100, 150, 200 }, data.Prizes.Select(prize => prize.Cost));
        Assert.True(File.Exists(MainFile));
        Assert.True(File.Exists(BackupFile));
        Assert.True(PinService.Verify(data, "1234"));
    }

    [Fact]
    public void SavedChildLoadsBackWhole()
    {
        var data = DataStore.Load();
        data.Children.Add(new ChildProfile { Name = "Žygimantė", Avatar = "🦊", Points = 7 });
        DataStore.Save(data);

        var child = Assert.Single(DataStore.Load().Children);

        Assert.Equal("Žygimantė", child.Name);
        Assert.Equal("🦊", child.Avatar);
        Assert.Equal(7, child.Points);
        Assert.Contains("Žygimantė", File.ReadAllText(MainFile));
    }

    [Fact]
    public void DamagedMainFileLoadsBackupAndKeepsArchive()
    {
        var data = DataStore.Load();
        data.Children.Add(new ChildProfile { Name = "Ona" });
        // Two saves come before the damage, and the load below must still find Ona, so the backup
        // has to hold the child as well.
        DataStore.Save(data);
        DataStore.Save(data);
        // Text that cannot be parsed as JSON.
        File.WriteAllText(MainFile, "{ sugadinta");

        var loaded = DataStore.Load();

        Assert.Equal("Ona", Assert.Single(loaded.Children).Name);
        Assert.Contains("atsarginės kopijos", DataStore.StartupMessage);
        var archive = Assert.Single(Directory.GetFiles(Folder, "duomenys.sugadintas.pagrindinis.*.json"));
        Assert.Equal("{ sugadinta", File.ReadAllText(archive));
    }

    [Fact]
    public void BothFilesDamagedLoadFreshDefaults()
    {
        DataStore.Load();
        // Both files are unusable: "null" parses but yields no data, and "[" does not parse.
        File.WriteAllText(MainFile, "null");
        File.WriteAllText(BackupFile, "[");

        var data = DataStore.Load();

        Assert.Empty(data.Children);
        Assert.Equal(3, data.Prizes.Count);
        Assert.StartsWith("Nepavyko perskaityti", DataStore.StartupMessage);
    }

    [Fact]
    public void OldSaveMapsTableToLevelAndUnknownModeToChoices()
    {
        Directory.CreateDirectory(Folder);
        // An older save with a SelectedTable field and an AnswerMode value that matches no option.
        File.WriteAllText(MainFile, """{ "Children": [ { "Name": "Jonas", "SelectedTable": 8 } ], "AnswerMode": "Balsu" }""");

        var data = DataStore.Load();

        var child = Assert.Single(data.Children);
        // Table 8 lands in Core, the level whose left factors run from 7 to 9, and the old field
        // is zeroed.
        Assert.Equal(LearningLevels.Core, child.SelectedLevel);
        Assert.Equal(0, child.SelectedTable);
        Assert.Equal(AnswerModes.Choices, data.AnswerMode);
    }
}
