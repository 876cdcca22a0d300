//------------------------------------------------------------------
//
// File: AddOns.cs
//
// Contents: Stand-in for the tile host's contract (Evritra.SimpleTap.AddOns),
//           which can't be had: only the members that the tile uses.
//
//------------------------------------------------------------------
namespace Evritra.SimpleTap.AddOns
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// Where the host shows the tile's UI.
    /// </summary>
    public enum Container
    {
        FullScreen
    }

    /// <summary>
    /// Where the host positions the tile's UI.
    /// </summary>
    public enum Position
    {
        FullScreen
    }

    /// <summary>
    /// The request a tile makes when its UI closes.
    /// </summary>
    public class ClosingUIEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Handler of a tile's ClosingUI event.
    /// </summary>
    public delegate void ClosingUIEventHandler(object sender, ClosingUIEventArgs e);

    /// <summary>
    /// The host program that loads the add-on.
    /// </summary>
    public interface IAddOnHost
    {
    }

    /// <summary>
    /// Set up and tear down of an add-on.
    /// </summary>
    public interface IAddOnInit
    {
        bool Initialize(IAddOnHost host, StringDictionary stringTable);

        void Uninitialize();
    }

    /// <summary>
    /// A tile that the host shows.
    /// </summary>
    public interface IPluggableTile
    {
        event ClosingUIEventHandler ClosingUI;

        bool IsApplicable { get; }

        object TileContent { get; }

        Container UIContainer { get; }

        Position UIPosition { get; }

        Brush UIFill { get; }

        Brush UIStroke { get; }

        double UIStrokeThickness { get; }

        Control ShowUI(Rect containerRect, Rect tileRect);

        void AdjustUI(Rect tileRect, Rect tileUIRect);

        void HideUI();
    }
}
