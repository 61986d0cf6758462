/*
 * Wraps WPF's System.Windows.MessageBox with fixed captions and icons for confirm, success and
 * failure prompts; the failure overloads take the error message from a Result or Result<TValue>
 * and pass it to one private method.
 */
using SeldeVia.SharedKernel.Monads;
using System.Windows;

namespace SeldeVia.StrategyMonitor.Desktop;

internal static class MessageBox
{
    /// <summary>
    /// Returns true only when the user answers Yes; any other result gives false.
    /// </summary>
    internal static bool RequestConfirm(string message)
        => System.Windows.MessageBox.Show(
               message,
               "操作確認",
               MessageBoxButton.YesNo,
               MessageBoxImage.Question) == MessageBoxResult.Yes;

    internal static MessageBoxResult ShowSuccess(string message)
        => System.Windows.MessageBox.Show(
               message,
               "操作成功!",
               MessageBoxButton.OK,
               MessageBoxImage.Information);

    internal static MessageBoxResult ShowFailureResult<TValue>(Result<TValue> result)
        => ShowFailureResult(result.Error.Message);

    internal static MessageBoxResult ShowFailureResult(Result result)
        => ShowFailureResult(result.Error.Message);

    private static MessageBoxResult ShowFailureResult(string message)
        => System.Windows.MessageBox.Show(
               message,
               "操作失敗!",
               MessageBoxButton.OK,
               MessageBoxImage.Error);
}
