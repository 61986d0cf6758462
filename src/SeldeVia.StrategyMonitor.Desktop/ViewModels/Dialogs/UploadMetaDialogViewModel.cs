/*
 * Backs the meta-file upload dialog: users add .meta files to Files through the file picker,
 * remove or clear them, then run the upload command. Each file is read, its second line is parsed
 * into a strategy-creation request sent through the resource service, and the file's message
 * records the outcome. After all files are processed, counts of successful and failed files are
 * shown and a MetaFilesUploadedDomainEvent is sent through the messenger. Success and failure are
 * judged only by each FileModel's message text.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Events;
using Microsoft.Win32;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.StrategyMonitor.Resources;
using System.IO;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using System.Windows.Data;

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class UploadMetaDialogViewModel : ObservableRecipient
{
    private readonly IResourceService _resourceService;
    private readonly IMessenger _messenger;

    [ObservableProperty]
    private FileModel? _selectedFile;

    public ObservableCollection<FileModel> Files { get; set; } = new();

    [ObservableProperty]
    private bool _includeTransactions = true;

    public UploadMetaDialogViewModel(IMessenger messenger, IUserSettingsStorageManager userSettingsStorage, ICurrentUser currentUser, IResourceService resourceService)
    {
        _messenger = messenger;
        Maybe<UserSettings> userSettings = userSettingsStorage.Read();
        // The service is configured with the stored strategy center address and the current user's
        // access token before any upload.
        _resourceService = resourceService
            .WithBaseAddress(userSettings.Value.StrategyCenterUrl)
            .WithBearerToken(currentUser.Current?.AccessToken);

        // 註冊集合的同步
        BindingOperations.EnableCollectionSynchronization(Files, new object());
    }

    /// <summary>
    /// Rebuilt on each read by matching the exact success message.
    /// </summary>
    public IReadOnlyCollection<FileModel> SuccessFiles =>
        Files.Where(file => file.Message == "成功").ToList();

    /// <summary>
    /// Any file whose message is neither success nor ready counts as failed, such as empty or
    /// rejected files; files never processed stay ready and are in neither list.
    /// </summary>
    public IReadOnlyCollection<FileModel> FailedFiles =>
        Files.Where(file => !(file.Message == "成功" || file.Message == "就緒")).ToList();

    [RelayCommand]
    private void SelectFiles()
    {
        OpenFileDialog dialog = new OpenFileDialog
        {
            Multiselect = true,
            Filter = "Meta Files (*.meta)|*.meta"
        };
        if(dialog.ShowDialog() == false)
        {
            return;
        }

        foreach(var path in dialog.FileNames)
        {
            AddFile(path);
        }
    }

    [RelayCommand]
    private void ClearFiles()
    {
        Files.Clear();
    }
    
    [RelayCommand]
    private void RemoveFile()
    {
        if(SelectedFile is null)
        {
            return;
        }

        Files.Remove(SelectedFile);
    }

    [RelayCommand]
    private async Task UploadAsync()
    {
        await UploadFilesAsync();
        // Counts are read only after every file has been processed.
        WindowHelper.Messages.SuccessfulOperation($"策略新增完成. 成功: {SuccessFiles.Count} 失敗: {FailedFiles.Count}");

        _messenger.Send(new MetaFilesUploadedDomainEvent());
    }

    private void AddFile(string path)
    {
        // Paths are matched by exact string, so adding the same path again does nothing.
        if(Files.FirstOrDefault(file => file.Path == path) is null)
        {
            Files.Add(new FileModel
            {
                Path = path
            });
        }
    }

    private async Task UploadFilesAsync()
    {
        foreach(var file in Files)
        {
            // The whole file is read into memory at once.
            var lines = File.ReadAllLines(file.Path).ToList();
            // A file with at most one line has nothing after the first line and is marked empty.
            if (lines.Count() <= 1)
            {
                file.NoContent();
                continue;
            }
            // Drops the first line, so the fields come from the second line: for example, lines
            // "A" and "S,T,5,R" give headers S, T, 5 and R.
            lines.RemoveAt(0);
            string[] headers = lines[0].Split(",");
            
            // Lines with fewer than four fields are skipped without a message, so the file stays
            // ready.
            if (headers.Length < 4)
            {
                continue;
            }

            string strategyName = headers[0];
            string symbolRoot = Storage.Local.MultiChartsSymbolMapper.ToSymbol(headers[1],true);
            // int.Parse and Enum.Parse throw on text they cannot parse, which ends the loop and
            // the command.
            int barInterval = int.Parse(headers[2]);
            // The resolution name is matched without regard to case.
            Resolution resolution = Enum.Parse<Resolution>(headers[3], true);

            // Name, display name and description all use the strategy name; capital, position
            // limit and currency are fixed for every file.
            var result = await _resourceService.CreateStrategyAsync(new CreateStrategyRequest()
            {
                Name = strategyName,
                DisplayName = strategyName,
                Description = strategyName,
                SymbolRoot = symbolRoot,
                BarInterval = barInterval,
                BarType = resolution.ToString(),
                InitialCapital = 100_000,
                MaxPosition = 1,
                Currency = Currencies.TWD.ToString()
            }, default);

            if (result.IsFailure)
            {
                // The service's error text is kept in the message so the file counts as failed.
                file.FailToUpload(result.Error.Message);
                continue;
            }

            file.UploadSuccess();
        }
    }
}
