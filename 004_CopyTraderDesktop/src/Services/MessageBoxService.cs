/*
 * Wraps MessageBox.Show for confirmation, success and failure prompts. Both Result overloads pass
 * the error's message to one private helper, which shows the same error box as ShowFailure.
 */
using System.Windows;

using RichillCapital.SharedKernel.Monads;

namespace CopyTrader.Desktop.Services;

internal sealed class MessageBoxService : IMessageBoxService
{
    /// <summary>
    /// Returns true just for Yes.
    /// </summary>
    public bool RequestConfirm(string message)
    {
        return MessageBox.Show(
            message,
            "操作確認",
            MessageBoxButton.YesNo,
            MessageBoxImage.Question) == MessageBoxResult.Yes;
    }

    public MessageBoxResult ShowSuccess(string message)
    {
        return MessageBox.Show(
            message,
            "操作成功!",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }

    /// <summary>
    /// Expects a failed result, since it reads result.Error directly.
    /// </summary>
    public MessageBoxResult ShowFailureResult<TValue>(Result<TValue> result)
    {
        return ShowFailureResult(result.Error.Message);
    }

    public MessageBoxResult ShowFailureResult(Result result)
    {
        return ShowFailureResult(result.Error.Message);
    }

    private static MessageBoxResult ShowFailureResult(string message)
    {
        return MessageBox.Show(
            message,
            "操作失敗!",
            MessageBoxButton.OK,
            MessageBoxImage.Error);
    }

    public MessageBoxResult ShowFailure(string message)
    {
        return MessageBox.Show(
            message,
            "操作失敗!",
            MessageBoxButton.OK,
            MessageBoxImage.Error);
    }
}
