/*
 * Confirmation, success and failure prompts.
 */
using System.Windows;
using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Desktop.Services;

public interface IMessageBoxService
{
    /// <summary>
    /// Returns the user's answer as a bool, while the other prompts return the MessageBoxResult of
    /// the box shown.
    /// </summary>
    bool RequestConfirm(string message);
    MessageBoxResult ShowSuccess(string message);
    MessageBoxResult ShowFailureResult<TValue>(Result<TValue> result);
    MessageBoxResult ShowFailureResult(Result result);
    MessageBoxResult ShowFailure(string message);
}
