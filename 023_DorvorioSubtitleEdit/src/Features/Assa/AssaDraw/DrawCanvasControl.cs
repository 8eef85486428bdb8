using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;
using System;
using System.Linq;
using Dorvorio.SubtitleEdit.Core.Common;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaDraw;

/// <summary>
/// Carries the shape that was hit; the handler reads SelectPart to choose between acting on a part
/// and acting on the whole shape.
/// </summary>
public class ShapeClickEventArgs : EventArgs
{
    public DrawShape Shape { get; }
    public bool SelectPart { get; }

    public ShapeClickEventArgs(DrawShape shape, bool selectPart)
    {
        Shape = shape;
        SelectPart = selectPart;
    }
}

/// <summary>
/// The four edges are stored exactly as passed. Nothing here makes Left not exceed Right or Top not
/// exceed Bottom.
/// </summary>
public class CanvasMarqueeEventArgs : EventArgs
{
    public float Left { get; }
    public float Top { get; }
    public float Right { get; }
    public float Bottom { get; }
    public bool Additive { get; }
    public bool SelectParts { get; }

    public CanvasMarqueeEventArgs(float left, float top, float right, float bottom, bool additive, bool selectParts)
    {
        Left = left;
        Top = top;
        Right = right;
        Bottom = bottom;
        Additive = additive;
        SelectParts = selectParts;
    }
}

/// <summary>
/// A click on empty canvas.
/// </summary>
public class CanvasClickEventArgs : EventArgs
{
    public float X { get; }
    public float Y { get; }

    public bool IsLeftButton { get; }

    /// <summary>
    /// isLeftButton is false for any other button that reached empty canvas.
    /// </summary>
    public CanvasClickEventArgs(float x, float y, bool isLeftButton)
    {
        X = x;
        Y = y;
        IsLeftButton = isLeftButton;
    }
}

/// <summary>A generic press/release on the canvas; the host decides what it means.</summary>
public class CanvasMouseEventArgs : EventArgs
{
    public float X { get; }
    public float Y { get; }

    public CanvasMouseEventArgs(float x, float y)
    {
        X = x;
        Y = y;
    }
}

public class CanvasContextEventArgs : EventArgs
{
    /// <summary>
    /// An Avalonia point kept separately from the float X/Y pair. The two need not share a
    /// coordinate space.
    /// </summary>
    public Point Position { get; }

    /// <summary>The un-scaled point the menu was requested for.</summary>
    public float X { get; }
    public float Y { get; }

    /// <summary>The clicked point when a point was hit, otherwise null.</summary>
    public DrawCoordinate? Point { get; }

    /// <summary>The clicked shape when a shape was hit, otherwise null.</summary>
    public DrawShape? Shape { get; }

    public CanvasContextEventArgs(Point position, float x, float y, DrawCoordinate? point, DrawShape? shape)
    {
        Position = position;
        X = x;
        Y = y;
        Point = point;
        Shape = shape;
    }
}

/// <summary>
/// A click (or drag) on empty canvas while a shape tool is active. The host creates a
/// shape from the given user-space bounds.
/// </summary>
public class CanvasInsertEventArgs : EventArgs
{
    public float X { get; }
    public float Y { get; }
    public float Width { get; }
    public float Height { get; }

    /// <summary>True for a single click, false for a dragged rectangle.</summary>
    public bool IsClick { get; }

    /// <summary>
    /// For a single click, Width and Height are whatever the caller passes. Handlers should check
    /// IsClick before relying on them.
    /// </summary>
    public CanvasInsertEventArgs(float x, float y, float width, float height, bool isClick)
    {
        X = x;
        Y = y;
        Width = width;
        Height = height;
        IsClick = isClick;
    }
}
