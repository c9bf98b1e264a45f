/*
 * Saves and loads a single UserSettings object as JSON in a CopyTrader folder under the user's
 * documents directory. Both paths are computed once, when the class is first used. Read returns an
 * empty Maybe both when the file is absent and when reading or deserializing throws, so callers
 * cannot tell the two apart. Write creates the folder on demand, replaces the whole file, and
 * turns any exception into a failed Result carrying the exception message.
 */
using CopyTrader.Domain;
using CopyTrader.Domain.Abstractions.Storage.Settings;

using Newtonsoft.Json;

using RichillCapital.SharedKernel;
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Infrastructure.Storage.Settings;

internal sealed class UserSettingsStorageManager : IUserSettingsStorageManager
{
    private static readonly string DirectoryPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "CopyTrader");
    private static readonly string FilePath = Path.Combine(DirectoryPath, "user-settings.json");

    public Maybe<UserSettings> Read()
    {
        if (!File.Exists(FilePath))
        {
            return Maybe<UserSettings>.Null;
        }

        try
        {
            var json = File.ReadAllText(FilePath);
            var userSettings = JsonConvert.DeserializeObject<UserSettings>(json);
            return Maybe<UserSettings>.With(userSettings);
        }
        catch
        {
            return Maybe<UserSettings>.Null;
        }
    }

    public Result Write(UserSettings userSettings)
    {
        try
        {
            if (!Directory.Exists(DirectoryPath))
            {
                Directory.CreateDirectory(DirectoryPath);
            }

            var json = JsonConvert.SerializeObject(userSettings);
            // WriteAllText creates the file or overwrites it completely, so the file only ever
            // holds the latest settings.
            File.WriteAllText(FilePath, json);
            return Result.Success;
        }
        catch (Exception ex)
        {
            return Result.Failure(Error.Unexpected(ex.Message));
        }
    }
}
