using CommunityToolkit.Mvvm.ComponentModel;

namespace Dorvorio.SubtitleEdit.Features.Main;

/// <summary>
/// One subtitle line as the editor's windows show and change it.
/// </summary>
public partial class SubtitleLineViewModel : ObservableObject
{
    [ObservableProperty] private int _number;
    [ObservableProperty] private TimeSpan _startTime;
    [ObservableProperty] private TimeSpan _endTime;
    [ObservableProperty] private string _text = string.Empty;

    public TimeSpan Duration => EndTime - StartTime;

    /// <summary>Moves the line to <paramref name="start"/> - <paramref name="end"/>.</summary>
    public void SetTimes(TimeSpan start, TimeSpan end)
    {
        StartTime = start;
        EndTime = end;
        OnPropertyChanged(nameof(Duration));
    }
}
