/*
 * Stand-in for the Windows API Code Pack's CommonOpenFileDialog, which is not served: only the
 * members CopyTrader sets, handing on to WPF's Microsoft.Win32.OpenFolderDialog. Only folder
 * picking is supported, the one use the desktop makes of it; the flags OpenFolderDialog has no
 * counterpart for are kept but not used.
 */
using Microsoft.Win32;

namespace WindowsAPICodePack.Dialogs;

public enum CommonFileDialogResult
{
    Ok,
    Cancel,
}

public sealed class CommonOpenFileDialog
{
    public string Title { get; set; } = string.Empty;
    public bool IsFolderPicker { get; set; }
    public bool AllowNonFileSystemItems { get; set; }
    public bool EnsurePathExists { get; set; }
    public bool Multiselect { get; set; }
    public bool ShowPlacesList { get; set; }
    public string InitialDirectory { get; set; } = string.Empty;
    public string FileName { get; private set; } = string.Empty;

    public CommonFileDialogResult ShowDialog()
    {
        if (!IsFolderPicker)
        {
            throw new NotSupportedException("Only folder picking is supported.");
        }

        var dialog = new OpenFolderDialog
        {
            Title = Title,
            InitialDirectory = InitialDirectory,
            Multiselect = Multiselect,
        };

        if (dialog.ShowDialog() != true)
        {
            return CommonFileDialogResult.Cancel;
        }

        FileName = dialog.FolderName;

        return CommonFileDialogResult.Ok;
    }
}
