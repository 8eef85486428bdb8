/*
 * Builds a fixed-size colour picker window in code around a ColorPickerViewModel. The picker is
 * two-way bound to SelectedColor, and the OK and Cancel buttons run the view model's commands,
 * which close this window through vm.Window.
 */
using Avalonia.Data;
using Dorvorio.SubtitleEdit.Logic;

namespace Dorvorio.SubtitleEdit.Features.Shared.ColorPicker;

public class ColorPickerWindow : Window
{
    public ColorPickerWindow(ColorPickerViewModel vm)
    {
        UiUtil.InitializeWindow(this, GetType().Name);
        Title = "Color";
        SizeToContent = SizeToContent.WidthAndHeight;
        CanResize = false;
        // Must be set so the view model's Ok and Cancel commands can close this window.
        vm.Window = this;
        DataContext = vm;

        var colorView = new ColorView
        {
            Margin = new Thickness(12),
            [!ColorView.ColorProperty] = new Binding(nameof(ColorPickerViewModel.SelectedColor)) { Mode = BindingMode.TwoWay },
        };
        var ok = UiUtil.MakeButtonOk(vm.OkCommand);
        ok.Classes.Add("primary");
        Content = EditorChrome.MakeRoot(colorView, EditorChrome.MakeDockedButtonBar(null, UiUtil.MakeButtonCancel(vm.CancelCommand), ok), true);
    }
}
