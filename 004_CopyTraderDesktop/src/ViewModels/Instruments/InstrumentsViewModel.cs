/*
 * When the initialize command runs, loads the instruments from storage into an observable
 * collection for display.
 */
using System.Collections.ObjectModel;
using System.Windows.Data;
using CopyTrader.Desktop.Services;
using CopyTrader.Domain;
using CopyTrader.Infrastructure.Storage.Instruments;

namespace CopyTrader.Desktop.ViewModels.Instruments;

public sealed class InstrumentsViewModel :
        ViewModel
{
    private readonly InstrumentDataStorage _instrumentStorage;

    public InstrumentsViewModel(
        IWindowService windowService,
        IDialogService dialogService,
        IMessageBoxService messageBoxService,
        InstrumentDataStorage instrumentStorage) :
            base(windowService, dialogService, messageBoxService)
    {
        _instrumentStorage = instrumentStorage;

        // Synchronizing the collection on a lock object lets WPF bindings accept Add calls from
        // threads other than the UI thread. This matters here because Add runs after an awaited
        // load.
        BindingOperations.EnableCollectionSynchronization(Instruments, new object());
    }

    public ObservableCollection<Instrument> Instruments { get; } = [];

    protected override async Task InitializeAsync()
    {
        foreach(var instrument in await
            _instrumentStorage.GetInstrumentsAsync())
        {
            Instruments.Add(instrument);
        }
    }
}
