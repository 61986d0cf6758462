/*
 * Backs a dialog that creates or edits a trading strategy: it holds the form fields, loads the
 * instrument list, and sends a create or update request through the resource service. The
 * constructor points that service at the strategy center URL from user settings and attaches the
 * current user's access token, so every later request uses them. The host calls
 * LoadInstrumentsAsync to fill the list and pick an instrument, and sets EditorMode and Id before
 * Submit runs. On success a domain event goes out on the messenger, and Cancelled tells the host
 * to close the dialog.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using SeldeVia.SharedKernel.Monads;
using SeldeVia.StrategyMonitor.Desktop.Helpers;
using SeldeVia.StrategyMonitor.Desktop.Models;
using SeldeVia.StrategyMonitor.Domain;
using SeldeVia.StrategyMonitor.Domain.Abstractions.Identity;
using SeldeVia.StrategyMonitor.Domain.Events;
using SeldeVia.StrategyMonitor.Resources;
using SeldeVia.StrategyMonitor.Resources.Contracts;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
// ReSharper disable ClassWithVirtualMembersNeverInherited.Global
// ReSharper disable UnusedMember.Global

namespace SeldeVia.StrategyMonitor.Desktop.ViewModels.Dialogs;

public sealed partial class StrategyEditorViewModel : ObservableRecipient
{
    private readonly ILogger<StrategyEditorViewModel> _logger;
    private readonly IMessenger _messenger;
    private readonly IResourceService _resourceService;

    /// <summary>
    /// Raised by Cancel, after a successful update, and when the instrument list fails to load; the
    /// host subscribes to close the dialog.
    /// </summary>
    public Action? Cancelled;

    [ObservableProperty] private int _id;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private int _initialCapital;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private InstrumentResponse? _selectedInstrument;

    public StrategyEditorViewModel(
        ILogger<StrategyEditorViewModel> logger,
        IUserSettingsStorageManager userSettingsStorage,
        IMessenger messenger,
        ICurrentUser currentUser,
        IResourceService resourceService,
        IConfiguration configuration
    )
    {
        _logger = logger;
        _messenger = messenger;

        var userSettings = userSettingsStorage
            .Read()
            .ThrowIfNull()
            .ValueOrDefault;

        // When no user is signed in, Current is null and a null token is passed.
        _resourceService = resourceService
            .WithBaseAddress(userSettings.StrategyCenterUrl)
            .WithBearerToken(currentUser.Current?.AccessToken);
        
        // Registers a lock so WPF can sync the bound Instruments collection, which
        // LoadInstrumentsAsync may change after an await off the UI thread.
        BindingOperations.EnableCollectionSynchronization(Instruments, new object());
    }

    public EditorMode EditorMode { get; set; }

    public static IEnumerable<Currencies> CurrencyOptions => Enum.GetValues<Currencies>();
    public static IEnumerable<Resolution> ResolutionOptions => Enum.GetValues<Resolution>();

    public string Symbol { get; set; } = string.Empty;

    public ObservableCollection<InstrumentResponse> Instruments { get; set; } = new();

    [RelayCommand(CanExecute = nameof(CanSubmit))]
    private async Task SubmitAsync()
    {
        // Any mode other than Create is treated as an update of the strategy identified by Id.
        if (this.EditorMode == EditorMode.Create)
        {
            await CreateStrategyAsync();
            return;
        }

        await UpdateStrategyAsync();
    }

    /// <summary>
    /// Only properties marked NotifyCanExecuteChangedFor re-check this, so changing Description,
    /// Resolution or Currency does not re-evaluate it. For example, MaxContracts 0 keeps Submit
    /// disabled.
    /// </summary>
    private bool CanSubmit()
    {
        return !string.IsNullOrEmpty(Name)
               && !(SelectedInstrument is null)
               && MaxContracts > 0
               && BarInterval > 0
               && InitialCapital > 0;
    }

    [RelayCommand]
    private void Cancel()
    {
        Cancelled?.Invoke();
    }

    private async Task CreateStrategyAsync()
    {
        // The null-forgiving SelectedInstrument relies on CanSubmit, which only enables Submit
        // once an instrument is selected; enums are sent by their names.
        var result = await _resourceService.CreateStrategyAsync(new CreateStrategyRequest
        {
            Name = Name,
            DisplayName = DisplayName,
            SymbolRoot = SelectedInstrument!.SymbolRoot,
            Description = Description,
            BarInterval = BarInterval,
            BarType = Resolution.ToString(),
            InitialCapital = InitialCapital,
            MaxPosition = MaxContracts,
            Currency = Currency.ToString(),
        });

        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        var createdStrategy = result.Value;
        WindowHelper.Messages.SuccessfulOperation($"策略'{createdStrategy.Name}'新增成功");
        // Other recipients on the messenger learn the new strategy's Id through this event; unlike
        // the update path, this method does not close the dialog.
        _messenger.Send(new StrategyCreatedDomainEvent { StrategyId = createdStrategy.Id });
    }

    private async Task UpdateStrategyAsync()
    {
        var result = await _resourceService.UpdateStrategyAsync(Id, new UpdateStrategyRequest
        {
            Name = Name,
            DisplayName = DisplayName,
            SymbolRoot = SelectedInstrument!.SymbolRoot,
            Description = Description,
            BarInterval = BarInterval,
            BarType = Resolution.ToString(),
            InitialCapital = InitialCapital,
            MaxPosition = MaxContracts,
            Currency = Currency.ToString(),
        });

        if (result.IsFailure)
        {
            MessageBox.ShowFailureResult(result);
            return;
        }

        // The message reports the strategy by its Id rather than its name.
        WindowHelper.Messages.SuccessfulOperation($"策略'{Id}'修改成功");
        _messenger.Send(new StrategyUpdatedDomainEvent { StrategyId = Id });
        Cancelled?.Invoke();
    }

    public async Task LoadInstrumentsAsync()
    {
        // Clearing before the request keeps repeated loads from duplicating entries, and on
        // failure the list stays empty.
        Instruments.Clear();
        var instrumentsResult = await _resourceService.ListInstrumentsAsync();
        if (instrumentsResult.IsFailure)
        {
            MessageBox.ShowFailureResult(instrumentsResult);
            // Closes the dialog, since it cannot be filled in without instruments.
            Cancel();
            return;
        }

        var instruments = instrumentsResult.Value;
        foreach (var instrument in instruments)
        {
            Instruments.Add(instrument);
        }

        // Prefers the instrument whose SymbolRoot equals Symbol, then "TX", else null, which
        // leaves Submit disabled. With Symbol empty and "TX" in the list, "TX" is selected.
        var existedInstrument = instruments.FirstOrDefault(instrument => instrument.SymbolRoot == Symbol) ??
                                instruments.FirstOrDefault(instrument => instrument.SymbolRoot == "TX");
        SelectedInstrument = existedInstrument;
    }

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private string _name = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private string _displayName = string.Empty;

    [ObservableProperty] private string _description = string.Empty;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private int _maxContracts = 1;

    [ObservableProperty, NotifyCanExecuteChangedFor(nameof(SubmitCommand))]
    private int _barInterval = 1;

    [ObservableProperty] private Resolution _resolution = Resolution.Days;

    [ObservableProperty] private Currencies _currency = Currencies.TWD;
}
