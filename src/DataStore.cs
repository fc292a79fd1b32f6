/*
 * Stores all app data as one JSON file in the user's local application data folder, with a backup
 * copy beside it. Load tries the main file, then the backup, and otherwise writes fresh defaults;
 * before that, any unreadable file is copied aside under a timestamped name, and StartupMessage
 * reports which recovery happened. Save writes a temp file and swaps it in, which moves the
 * previous main file into the backup. Every successful load passes through EnsureDefaults, and
 * Load and Save share one lock.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;

namespace DaugybosSala;

internal static class DataStore
{
    /// <summary>
    /// Shared by Load and Save so that, within the process, a save cannot swap files while a load
    /// is reading or recovering them.
    /// </summary>
    private static readonly object Sync = new();

    private static string DataFolder =>
        Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "DaugybosSala");

    private static string DataPath => Path.Combine(DataFolder, "duomenys.json");

    private static string BackupPath => Path.Combine(DataFolder, "duomenys.backup.json");

    /// <summary>
    /// Reset on each Load, and set when data came from the backup or when a main file existed but
    /// neither copy was readable.
    /// </summary>
    public static string? StartupMessage { get; private set; }

    public static AppData Load()
    {
        lock (Sync)
        {
            // Created first so the later archive, write and copy steps have a folder.
            Directory.CreateDirectory(DataFolder);
            StartupMessage = null;

            if (TryLoadFile(DataPath, out var data))
            {
                EnsureBackupExists();
                return data;
            }

            // TryLoadFile also fails for a missing file, so a file that exists here was present
            // but unreadable.
            var mainDataWasDamaged = File.Exists(DataPath);
            if (mainDataWasDamaged)
            {
                ArchiveDamagedFile(DataPath, "pagrindinis");
            }

            if (TryLoadFile(BackupPath, out data))
            {
                // Keep the usable copy as the primary file without overwriting the backup.
                WriteDataFile(data, createBackup: false);
                StartupMessage = "Duomenų failas buvo pažeistas, todėl vaikų profiliai ir nustatymai saugiai atkurti iš atsarginės kopijos.";
                return data;
            }

            // A backup that still exists here is unreadable, so it is archived before the copy
            // below overwrites it.
            if (File.Exists(BackupPath))
            {
                ArchiveDamagedFile(BackupPath, "atsargine-kopija");
            }

            var fresh = CreateDefaultData();
            // No readable older data remains to rotate, so no backup is made; the copy after this
            // makes the backup match the new defaults.
            WriteDataFile(fresh, createBackup: false);
            File.Copy(DataPath, BackupPath, overwrite: true);

            if (mainDataWasDamaged)
            {
                StartupMessage = "Nepavyko perskaityti duomenų ir jų atsarginės kopijos. Sugadinti failai išsaugoti duomenų aplanke, o programa paleista su tuščia pradine versija.";
            }

            return fresh;
        }
    }

    public static void Save(AppData data)
    {
        lock (Sync)
        {
            Directory.CreateDirectory(DataFolder);
            WriteDataFile(data, createBackup: true);
        }
    }

    /// <summary>
    /// Returns true only for an existing file that deserializes to a non-null object. Any read or
    /// JSON exception yields false, and data is then an empty AppData, not null.
    /// </summary>
    private static bool TryLoadFile(string path, out AppData data)
    {
        data = new AppData();
        if (!File.Exists(path))
        {
            return false;
        }

        try
        {
            var json = File.ReadAllText(path, Encoding.UTF8);
            var loaded = JsonSerializer.Deserialize<AppData>(json);
            if (loaded is null)
            {
                return false;
            }

            EnsureDefaults(loaded);
            data = loaded;
            return true;
        }
        catch
        {
            // The caller decides whether this was the main file or the backup.
            return false;
        }
    }

    /// <summary>
    /// Writes through a uniquely named temp file, so an interrupted write never touches the main
    /// file. With createBackup true, the old main file becomes the backup; with false, the old main
    /// file is discarded and the backup is left as is.
    /// </summary>
    private static void WriteDataFile(AppData data, bool createBackup)
    {
        var tempPath = Path.Combine(DataFolder, $"duomenys.{Guid.NewGuid():N}.tmp");

        try
        {
            var json = JsonSerializer.Serialize(data, MainWindow.JsonOptions);
            File.WriteAllText(tempPath, json, Encoding.UTF8);

            if (File.Exists(DataPath))
            {
                try
                {
                    // File.Replace swaps the temp file into place and, when a backup path is
                    // given, moves the old main file there in the same call.
                    File.Replace(tempPath, DataPath, createBackup ? BackupPath : null, ignoreMetadataErrors: true);
                }
                catch (PlatformNotSupportedException)
                {
                    ReplaceWithFallback(tempPath, createBackup);
                }
                catch (IOException)
                {
                    ReplaceWithFallback(tempPath, createBackup);
                }
            }
            else
            {
                File.Move(tempPath, DataPath);
            }

            if (!File.Exists(BackupPath))
            {
                // No backup exists yet, so create one from the file just written.
                File.Copy(DataPath, BackupPath, overwrite: true);
            }
        }
        finally
        {
            // The temp file is still present only if a step threw before it was moved; the
            // exception still propagates after this cleanup.
            if (File.Exists(tempPath))
            {
                File.Delete(tempPath);
            }
        }
    }

    /// <summary>
    /// Used when File.Replace is unsupported or throws an IOException. It copies the old main file
    /// to the backup when asked, then moves the temp file over it; an interruption between these
    /// steps leaves the backup updated and the old main file in place.
    /// </summary>
    private static void ReplaceWithFallback(string tempPath, bool createBackup)
    {
        if (createBackup && File.Exists(DataPath))
        {
            File.Copy(DataPath, BackupPath, overwrite: true);
        }

        File.Move(tempPath, DataPath, overwrite: true);
    }

    /// <summary>
    /// Copies rather than moves, and uses overwrite false with a millisecond timestamp so earlier
    /// archives are kept; any failure is ignored.
    /// </summary>
    private static void ArchiveDamagedFile(string path, string label)
    {
        try
        {
            // Never delete damaged player data automatically; preserve it as a non-destructive recovery copy.
            var fileName = $"duomenys.sugadintas.{label}.{DateTime.Now:yyyyMMdd-HHmmssfff}.json";
            File.Copy(path, Path.Combine(DataFolder, fileName), overwrite: false);
        }
        catch
        {
            // Startup recovery must not fail just because a broken file could not be archived.
        }
    }

    private static void EnsureBackupExists()
    {
        try
        {
            if (!File.Exists(BackupPath))
            {
                File.Copy(DataPath, BackupPath, overwrite: false);
            }
        }
        catch
        {
            // A missing extra copy should not prevent a usable main file from loading.
        }
    }

    /// <summary>
    /// Built only when neither file loads, with no children, three starter prizes costing 100, 150
    /// and 200, choice answers and a newly salted hash of the default PIN.
    /// </summary>
    private static AppData CreateDefaultData()
    {
        var data = new AppData
        {
            Children = new(),
            Prizes = new()
            {
                new() { Id = Guid.NewGuid().ToString("N"), Title = "Ledų porcija", Cost = 100, Icon = "🍦" },
                new() { Id = Guid.NewGuid().ToString("N"), Title = "Filmo vakaras", Cost = 150, Icon = "🎬" },
                new() { Id = Guid.NewGuid().ToString("N"), Title = "Bilietas į kiną", Cost = 200, Icon = "🎟️" }
            },
            AnswerMode = AnswerModes.Choices
        };

        PinService.SetPin(data, "1234");
        return data;
    }

    /// <summary>
    /// Mutates the loaded data in place and never changes a child's points, streak or answer
    /// counts.
    /// </summary>
    private static void EnsureDefaults(AppData data)
    {
        data.Children ??= new();
        data.Prizes ??= new();
        data.PrizeRequests ??= new();

        foreach (var child in data.Children)
        {
            child.RedeemedPrizes ??= new();

            // For example, a stored table of 14 becomes 10 and -3 becomes 0.
            var normalizedTable = Math.Clamp(child.SelectedTable, 0, 10);
            if (child.SelectedLevel is not (LearningLevels.Beginner or LearningLevels.Basic or LearningLevels.Core or LearningLevels.Tens or LearningLevels.Hundreds or LearningLevels.Thousands))
            {
                // Repair invalid values from hand-edited or older saves without resetting the child's progress.
                child.SelectedLevel = LearningLevels.Beginner;
            }

            // Very old local data stored one multiplication table; map it to the closest new learning level.
            if (normalizedTable > 0 && child.SelectedLevel == LearningLevels.Beginner)
            {
                // Example: table 5 with level Beginner becomes Basic, table 2 stays Beginner, and
                // a child already on another level keeps it.
                child.SelectedLevel = normalizedTable switch
                {
                    >= 1 and <= 3 => LearningLevels.Beginner,
                    >= 4 and <= 6 => LearningLevels.Basic,
                    >= 7 and <= 9 => LearningLevels.Core,
                    10 => LearningLevels.Tens,
                    _ => LearningLevels.Beginner
                };
            }

            child.PointsFromLevel = child.PointsFromLevel is LearningLevels.Beginner or LearningLevels.Basic or LearningLevels.Core or LearningLevels.Tens or LearningLevels.Hundreds or LearningLevels.Thousands
                ? child.PointsFromLevel
                : LearningLevels.Beginner;
            // Cleared after mapping so the old table is not applied again once this data is saved.
            child.SelectedTable = 0;
        }

        if (data.Prizes.Count == 0)
        {
            // Ensures at least one prize; its Id comes from the Prize initializer.
            data.Prizes.Add(new() { Title = "Ledų porcija", Cost = 100, Icon = "🍦" });
        }

        if (data.AnswerMode is not (AnswerModes.Choices or AnswerModes.Typing))
        {
            data.AnswerMode = AnswerModes.Choices;
        }

        if (string.IsNullOrWhiteSpace(data.PinSalt) || string.IsNullOrWhiteSpace(data.PinHash))
        {
            // Do not log in with an empty PIN after an interrupted first-run/setup save.
            PinService.SetPin(data, "1234");
        }
    }
}
