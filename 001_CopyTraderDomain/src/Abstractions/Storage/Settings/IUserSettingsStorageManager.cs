/*
 * Contract for reading and writing user settings, wrapping outcomes in Maybe and Result.
 */
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Domain.Abstractions.Storage.Settings;

public interface IUserSettingsStorageManager
{
    Maybe<UserSettings> Read();
    Result Write(UserSettings userSettings);
}
