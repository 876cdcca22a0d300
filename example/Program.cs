//------------------------------------------------------------------
//
// File: Program.cs
//
// Contents: Example host: the shortest program that does the tile host's
//           part, a stand-in for the host program, which is not rebuilt.
//
//------------------------------------------------------------------
namespace CamTileHost
{
    using System;
    using System.Collections.Specialized;
    using System.Windows;
    using CamTile;
    using Evritra.SimpleTap.AddOns;

    /// <summary>
    /// Loads the camera tile and shows it full screen.
    /// </summary>
    public sealed class Program : IAddOnHost
    {
        [STAThread]
        public static void Main()
        {
            Application application = new Application();
            SimpleTapClass tile = new SimpleTapClass();
            if (!tile.Initialize(new Program(), new StringDictionary()) || !tile.IsApplicable)
            {
                return;
            }

            // The tile's UIContainer and UIPosition are FullScreen.
            Rect screen = new Rect(0, 0, SystemParameters.PrimaryScreenWidth, SystemParameters.PrimaryScreenHeight);
            Window window = new Window();
            window.WindowStyle = WindowStyle.None;
            window.WindowState = WindowState.Maximized;
            window.Content = tile.ShowUI(screen, screen);
            window.Closed += delegate
            {
                tile.HideUI();
                tile.Uninitialize();
            };
            application.Run(window);
        }
    }
}
