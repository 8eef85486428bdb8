/*
 * Holds the colour being edited, which starts as white unless Initialize sets it. Ok sets
 * OkPressed before closing, so after the window closes the caller should read SelectedColor only
 * when OkPressed is true; Cancel just closes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace Dorvorio.SubtitleEdit.Features.Shared.ColorPicker;

/// <summary>
/// A colour being picked, accepted with OK.
/// </summary>
public partial class ColorPickerViewModel : ObservableObject
{
    [ObservableProperty] private Color _selectedColor = Colors.White;

    public bool OkPressed { get; private set; }

    public Window? Window { get; set; }

    public void Initialize(Color color)
    {
        SelectedColor = color;
    }

    [RelayCommand]
    private void Ok()
    {
        OkPressed = true;
        Window?.Close();
    }

    [RelayCommand]
    private void Cancel()
    {
        Window?.Close();
    }
}
