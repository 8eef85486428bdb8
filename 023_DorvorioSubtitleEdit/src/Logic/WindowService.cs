namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Opens a window with its view model.
/// </summary>
public interface IWindowService
{
    /// <summary>
    /// Makes the view model, lets <paramref name="initialize"/> set it up, and shows the window (built from the view
    /// model) as a dialog of <paramref name="owner"/>.
    /// </summary>
    Task<TViewModel> ShowDialogAsync<TWindow, TViewModel>(Window owner, Action<TViewModel> initialize = null)
        where TWindow : Window
        where TViewModel : new();
}

public class WindowService : IWindowService
{
    public async Task<TViewModel> ShowDialogAsync<TWindow, TViewModel>(Window owner, Action<TViewModel> initialize = null)
        where TWindow : Window
        where TViewModel : new()
    {
        var viewModel = new TViewModel();
        initialize?.Invoke(viewModel);
        var window = (TWindow)Activator.CreateInstance(typeof(TWindow), viewModel)!;
        await window.ShowDialog(owner);
        return viewModel;
    }
}
