/*
 * Makes popups set to Pointer placement open at the last pointer screen position seen by any
 * top-level, and puts their own placement settings back when they close. Initialize adds
 * tunnelling handlers on TopLevel that record that position on every pointer move or press. It
 * also adds a handler on Popup.IsOpen that rewrites the placement on open and restores it on
 * close. Original settings are kept per popup in a weakly keyed table between the open and the
 * close.
 */
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Primitives.PopupPositioning;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.LogicalTree;
using Avalonia;
using System.Runtime.CompilerServices;

namespace Dorvorio.SubtitleEdit.Logic;

public static class PointerPopupPlacement
{
    /// <summary>
    /// Weak keys let a popup be collected while an entry remains; an entry exists only from a
    /// rewritten open until the next close.
    /// </summary>
    private static readonly ConditionalWeakTable<Popup, SavedPlacement> Saved = new();
    private static PixelPoint? _lastPointerScreenPosition;
    private static bool _initialized;

    public static void Initialize()
    {
        // Repeat calls return here, so the handlers are registered once.
        if (_initialized)
        {
            return;
        }

        _initialized = true;
        // Tunnel routing with handledEventsToo records the position before child handlers run,
        // even if one marks the event handled.
        InputElement.PointerMovedEvent.AddClassHandler<TopLevel>(TrackPointer, RoutingStrategies.Tunnel, handledEventsToo: true);
        InputElement.PointerPressedEvent.AddClassHandler<TopLevel>(TrackPointer, RoutingStrategies.Tunnel, handledEventsToo: true);

        Popup.IsOpenProperty.Changed.AddClassHandler<Popup>((popup, e) =>
        {
            if (e.NewValue is true)
            {
                ReplacePointerPlacement(popup);
            }
            else
            {
                RestorePlacement(popup);
            }
        });
    }

    private static void TrackPointer(TopLevel topLevel, PointerEventArgs e)
    {
        // Converts the TopLevel-relative point to screen pixels so it can later be mapped into any
        // anchor's coordinates.
        _lastPointerScreenPosition = topLevel.PointToScreen(e.GetPosition(topLevel));
    }

    private static void ReplacePointerPlacement(Popup popup)
    {
        // Other placement modes are left untouched, and so is everything until the first pointer
        // event.
        if (popup.Placement != PlacementMode.Pointer ||
            _lastPointerScreenPosition is not { } pointerScreenPosition)
        {
            return;
        }

        var anchor = popup.PlacementTarget ?? popup.FindLogicalAncestorOfType<Control>();
        // An anchor outside a TopLevel has no screen to map the pointer into, so placement stays
        // as set.
        if (anchor is null || TopLevel.GetTopLevel(anchor) is null)
        {
            return;
        }

        // AddOrUpdate overwrites an entry left from an earlier open.
        Saved.AddOrUpdate(popup, new SavedPlacement(
            popup.Placement,
            popup.PlacementRect,
            popup.PlacementAnchor,
            popup.PlacementGravity));

        // A pointer at client (120,40) gives a 1x1 rect at (120,40); the TopLeft anchor with
        // BottomRight gravity opens the popup below and right of it.
        popup.PlacementRect = new Rect(anchor.PointToClient(pointerScreenPosition), new Size(1, 1));
        popup.PlacementAnchor = PopupAnchor.TopLeft;
        popup.PlacementGravity = PopupGravity.BottomRight;
        popup.Placement = PlacementMode.AnchorAndGravity;
    }

    private static void RestorePlacement(Popup popup)
    {
        if (!Saved.TryGetValue(popup, out var placement))
        {
            return;
        }

        // Removing the entry means a later close without a rewrite leaves placement alone.
        Saved.Remove(popup);
        popup.Placement = placement.Placement;
        popup.PlacementRect = placement.PlacementRect;
        popup.PlacementAnchor = placement.Anchor;
        popup.PlacementGravity = placement.Gravity;
    }

    private sealed record SavedPlacement(
        PlacementMode Placement,
        Rect? PlacementRect,
        PopupAnchor Anchor,
        PopupGravity Gravity);
}
