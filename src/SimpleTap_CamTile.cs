//------------------------------------------------------------------
//
// File: SimpleTap_CamTile.cs
//
// Contents: All the core logic of CamTile
//
//------------------------------------------------------------------
namespace CamTile
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Text;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using Evritra.SimpleTap.AddOns;
    using CommLibs.Camera;
    using CommLibs.Common;
    using CommLibs.SimpleTap;

	/// <summary>
    /// The plugin tile is based upon UserControl and all the core code resides here
	/// </summary>
    public sealed partial class CamTileUI : UserControl
	{
        private const uint ON = 1u;
        private const uint OFF = 0u;
        private readonly BackgroundWorker camWorker = new BackgroundWorker();
        private readonly CamMute camMute = new CamMute();
        private string shownPictureNo = "0000";
        private readonly CamMirror camMirror = new CamMirror();
        private readonly NlsData nls = new NlsData();
        private readonly CamMode camMode = new CamMode();
        private DoWorkEventHandler workEventHandler;
        private bool bCreateBitmap;
        private bool isCamera;
        private string pictureNo;

        /// <summary>
        /// Render Class
        /// </summary>
        public CamTileUI()
        {
            // Required to initialize variables
            InitializeComponent();

            // The root is sized to the primary screen height. The two half-star rows below
            // then split it evenly between the preview and the buttons.
            this.LayoutRoot.Height = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height;
            this.rowDefinition1.Height = new GridLength(0.5, GridUnitType.Star);
            this.rowDefinition2.Height = new GridLength(0.5, GridUnitType.Star);
        }

        #region start camera

        /// <summary>
        /// Ready to camera 
        /// </summary>
        private void ReadyCamera()
        {
            camWorker.DoWork += new DoWorkEventHandler(CamWorker_DoWork);
            if (workEventHandler == null)
            {
                workEventHandler = new DoWorkEventHandler(CamWorker_DoWork);
            }
            camWorker.DoWork += workEventHandler;
            // CancelAsync in HideUI throws InvalidOperationException unless this is true.
            camWorker.WorkerSupportsCancellation = true;
            camWorker.RunWorkerAsync();
            this.StartCamera(CamBitmap.GetIns().GetRegWidth(), CamBitmap.GetIns().GetRegHeight());
        }

        /// <summary>
        /// Receive data from camera and deal with it.
        /// </summary>
        private void CamWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // This loop ends only through CancellationPending, which HideUI raises with
            // CancelAsync.
            while (true)
            {
                // This flag is reset on every pass. The pass sleeps only if the buffer read below
                // fails, or if the UI-thread callback has already reported a bitmap failure when
                // the check runs.
                bCreateBitmap = true;
                if (camWorker.CancellationPending)
                {
                    return;
                }

                if (CamBitmap.GetIns().GetCurrentBuffer(true))
                {
                    // CamImage belongs to the UI thread, so the bitmap is built there.
                    // ApplicationIdle lets input and layout run before frame rendering.
                    this.CamImage.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ApplicationIdle, (Action)(() =>
                    {
                        if (!CamBitmap.GetIns().CreateBitmapSource(this.CamImage))
                        {
                            bCreateBitmap = false;
                        }
                    }));
                }
                else
                {
                    bCreateBitmap = false;
                }

                if (!bCreateBitmap)
                {
                    // With no new frame, the loop waits 100 ms instead of spinning on
                    // GetCurrentBuffer.
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// Enter the Main page.
        /// </summary>
        /// <param name="regWidth">Camera Horizontal resolution</param>
        /// <param name="regHeight">Camera vertical resolution</param>
        private void StartCamera(uint regWidth, uint regHeight)
        {
            // The preview size is computed to fit inside CamGrid, which is 640 x 480.
            bool isStartCam = CamBitmap.GetIns().StartCamera(CamGrid.Width, CamGrid.Height, regWidth, regHeight);
            if (isStartCam)
            {
                AnotherCamText.Visibility = Visibility.Collapsed;
                this.CamImage.Height = CamBitmap.GetIns().CalculatedHeight;
                this.CamImage.Width = CamBitmap.GetIns().CalculatedWidth;
            }
            else
            {
                // Hidden, unlike Collapsed, keeps the preview's space so the buttons stay in place
                // under the message.
                CamImage.Visibility = Visibility.Hidden;
                AnotherCamText.Visibility = Visibility.Visible;
                // Snapshots are blocked while another application holds the camera.
                TakeSnap.IsEnabled = false;
            }
        }
        #endregion
        #region event
        /// <summary>
        /// Take Picture when event finish.
        /// </summary>
        /// <param name="sender">application</param>
        /// <param name="e">mouse event</param>
        private void TakeSnap_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            StringBuilder iniFilePath = new StringBuilder(1024);
            DllInvoke.GetIniFilePath(iniFilePath, "CommUtil.ini");
            // For a 640 x 480 registration this is 640 * 480 * 4 + 100 = 1,228,900.
            int dataSize = (int)(CamBitmap.GetIns().GetRegWidth() * CamBitmap.GetIns().GetRegHeight()) * 4 + 100;
            this.pictureNo = CamBitmap.GetIns().SaveMyPicture(dataSize);
            // shownPictureNo holds the number currently shown, so the next snapshot replaces it. It
            // starts as "0000" to match the placeholder text in the XAML.
            string sNewText = this.MyPictureLink.Text.Replace(this.shownPictureNo, this.pictureNo);
            this.shownPictureNo = this.pictureNo;

            this.MyPictureLink.Text = sNewText;
            // The link takes the control's own Visibility, so it appears once a snapshot has been
            // taken while the tile is shown.
            this.MyPictureLink.Visibility = this.Visibility;
         }

        /// <summary>
        /// Click MyPicture to browse the folder where the picture saved.
        /// </summary>
        private void MyPictureLink_Click()
        {
            string picturePath = Environment.GetEnvironmentVariable("USERPROFILE");
            picturePath += "\\Pictures";
            // Process.Start on a folder path opens it in the shell.
            System.Diagnostics.Process.Start(picturePath);
        }

        /// <summary>
        /// Click MyMirror to enter the mirror module.
        /// Step1 : Do the click event;
        /// Step2 : If Launch mirror fail, disable the operation; else launch mirro.
        /// Step3 : Finish clicking event then restore the UI.
        /// </summary>
        /// <param name="sender">application</param>
        /// <param name="e">mouse event</param>
        private void LaunchMirror_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The whole tile is disabled while the mirror launches, so clicks made during the
            // launch have no effect.
            LayoutRoot.IsEnabled = false;
            HandleEvents.DoEvents();
            if (!camMirror.LaunchMaxmized())
            {
                // After a failed launch, the mirror button stays disabled for the life of this
                // control.
                LaunchMirror.IsEnabled = false;
            }
            Thread.Sleep(100);
            HandleEvents.DoEvents();
            // The tile is re-enabled whether or not the launch succeeded.
            LayoutRoot.IsEnabled = true;
        }

        /// <summary>
        /// Click CamMute to change camera state.
        /// </summary>
        /// <param name="sender">application</param>
        /// <param name="e">mouse event</param>
        private void CamMute_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (camMute.OnOff())
            {
                SetCamMuteImgText();
            }
            else
            {
                // A failed toggle disables the mute button for the life of this control.
                CamMute.IsEnabled = false;
            }
        }

        /// <summary>
        /// To make the background corresponding to the camera.
        /// </summary>
        private void SetCamMuteImgText()
        {
            string camMuteText = string.Empty;
            // ON (1) shows the IDS_SHOWCAM_TEXT string on red. OFF (0) shows IDS_HIDECAM_TEXT on
            // blue.
            if (camMute.CurrentState == ON)
            {
                camMuteText = nls["IDS_SHOWCAM_TEXT"];
                CamMuteBackImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/CamTile;component/res/red.png", UriKind.Relative));
            }
            else if (camMute.CurrentState == OFF)
            {
                camMuteText = nls["IDS_HIDECAM_TEXT"];
                CamMuteBackImg.Source = new System.Windows.Media.Imaging.BitmapImage(new Uri(@"/CamTile;component/res/blue.png", UriKind.Relative));
            }
            else
            {
                // A state that is neither ON nor OFF disables the toggle.
                CamMute.IsEnabled = false;
            }
            CamMuteText.Text = camMuteText;
        }

        /// <summary>
        /// Handle the switch condition of Normal/Face/Desk.
        /// </summary>
        private void CamModeIni()
        {
            // States 0, 1 and 2 select Cam1, Cam2 and Cam3. Any other state leaves the panel
            // visible with the switch disabled.
            if (camMode.IsSupport())
            {
                //background
                if (camMode.CurrentState == 0u)
                {
                    try
                    {
                        // If the image cannot be set, the error is ignored and the switch keeps
                        // whatever image it had.
                        ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam1);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (camMode.CurrentState == 1u)
                {
                    try
                    {
                        ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam2);
                    }
                    catch (Exception)
                    {
                    }
                }
                else if (camMode.CurrentState == 2u)
                {
                    try
                    {
                        ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam3);
                    }
                    catch (Exception)
                    {

                    }
                }
                else // not support
                {
                    this.CamModeImg.IsEnabled = false;
                }
            }
            else
            {
                CamModePanel.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Handle when the left part is clicked.
        /// </summary>
        private void setSwitchLeft()
        {
            try
            {
                ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam1);
                // A failed mode change disables the switch for the rest of the session.
                if (!camMode.SetNormal())
                {
                    this.CamModeImg.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle when the center part is clicked.
        /// </summary>
        private void setSwitchCenter()
        {
            try
            {
                ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam2);
                if (!camMode.SetFace())
                {
                    this.CamModeImg.IsEnabled = false;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle when the right part is clicked.
        /// </summary>
        private void setSwitchRight()
        {
            try
            {
                ImageUtilities.setImage(ref this.CamModeImg, Properties.Resources.Cam3);
                if (!camMode.SetDesk())
                {
                    this.CamModeImg.IsEnabled = false;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Mark the mouse down on the mode image as handled.
        /// </summary>
        private void CamModeImg_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (null != e)
                {
                    // The press is marked handled so it does not bubble to parent elements. The
                    // click is acted on in the MouseLeftButtonUp handler.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detect which part is clicked and do the corresponding switch.
        /// </summary>
        private void CamModeImg_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                if (null != e)
                {
                    System.Windows.Point relativePoint = e.GetPosition(this.CamModeImg);
                    // The image is split into thirds that match the Normal, Face and Desk labels.
                    // At 288 wide, the cuts fall at 96 and 192.
                    if (relativePoint.X < this.CamModeImg.ActualWidth / 3)
                    {
                        setSwitchLeft();
                    }
                    else if (relativePoint.X >= this.CamModeImg.ActualWidth / 3 && relativePoint.X < this.CamModeImg.ActualWidth * 2 / 3)
                    {
                        setSwitchCenter();
                    }
                    else
                    {
                        setSwitchRight();
                    }
                    // The release is consumed here so parent elements do not react to a mode
                    // change.
                    e.Handled = true;
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        /// <summary>
        /// Display UI content.
        /// </summary>
        public void ShowUI()
        {
            // make the text as white
            SolidColorBrush newbrush = new SolidColorBrush(Colors.White);
            CamMuteText.Foreground = newbrush;
            SnapText.Foreground = newbrush;
            MirrorText.Foreground = newbrush;
            NormalText.Foreground = newbrush;
            FaceText.Foreground = newbrush;
            DeskText.Foreground = newbrush;
            MyPictureLink.Foreground = newbrush;
            AnotherCamText.Foreground = newbrush;

            // Init must succeed before any other camera call. Without it, none of the controls are
            // set up.
            this.isCamera = CamBitmap.GetIns().Init();
            if (this.isCamera)
            {
                CamModeIni();

                // Initialize bitmap and video memory
                if (!CamBitmap.GetIns().CreateMemory())
                {
                    // Without memory the camera is not started, and HideUI checks this flag
                    // before cancelling the worker and stopping the camera.
                    this.isCamera = false;
                }

                if (!camMirror.IsSupport())
                {
                    MirrorGrid.Visibility = Visibility.Collapsed;
                }

                if (camMute.IsSupport())
                {
                    SetCamMuteImgText();
                }
                else
                {
                    CamMutePanel.Visibility = Visibility.Collapsed;
                }

                if (this.isCamera)
                {
                    this.ReadyCamera();
                }
                return;
            }

            // Without a camera, the whole layout is hidden and the panel shows only the black
            // background.
            LayoutRoot.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Hide UI content
        /// </summary>
        public void HideUI()
        {
            if (this.isCamera)
            {
                // Cancellation is only a request. The loop stops at its next CancellationPending
                // check.
                camWorker.DoWork -= workEventHandler;
                camWorker.CancelAsync();
                CamBitmap.GetIns().StopCamera();
            }
        }
	}

    /// <summary>
    /// Define contract for IPluggableTile interface
    /// </summary>
    public class SimpleTapClass : IPluggableTile, IAddOnInit
    {
        private CamTileUI camTileUI;
        private ClosingUIEventHandler closingUIEvent;

        /// <summary>
        /// The event raised when UI is closed.
        /// </summary>
        public event ClosingUIEventHandler ClosingUI
        {
            // The event is backed by a private delegate so that OnClosingUI can raise it.
            add { closingUIEvent += value; }
            remove { closingUIEvent -= value; }
        }

        /// <summary>
        /// The init function
        /// </summary>
        /// <param name="host">Host of the AddOn</param>
        /// <param name="stringTable">String Table for localization</param>
        /// <returns>Returns success</returns>
        public bool Initialize(IAddOnHost host, StringDictionary stringTable)
        {
            return true;
        }

        /// <summary>
        /// UnInit function
        /// </summary>
        public void Uninitialize()
        {
        }

        /// <summary>
        /// Flag to make CamTile as Default applet
        /// </summary>
        public bool IsApplicable
        {
            get { return CommLibs.Common.DllInvoke.IsCamera(); }
        }

        /// <summary>
        /// Flag to disable CamTile tile content if any
        /// </summary>
        public object TileContent
        {
            get { return null; }
        }

        /// <summary>
        /// UI Control
        /// </summary>
        /// <param name="containerRect">Rectangle of container</param>
        /// <param name="tileRect">Rectangle of tile</param>
        /// <returns>UI object of Tile</returns>
        public System.Windows.Controls.Control ShowUI(Rect containerRect, Rect tileRect)
        {
            try
            {
                camTileUI = new CamTileUI();
                camTileUI.ShowUI();
            }
            catch (Exception)
            {
            }

            // Exceptions from construction or ShowUI are swallowed. The host can then receive
            // null, or a control whose setup stopped partway.
            return camTileUI;
        }

        private void UI_CloseBiztree(object sender, ClosingUIEventArgs e)
        {
            this.OnClosingUI(e);
        }

        /// <summary>
        /// Flag to make CamTile full screen
        /// </summary>
        public Evritra.SimpleTap.AddOns.Container UIContainer
        {
            get { return Evritra.SimpleTap.AddOns.Container.FullScreen; }
        }

        /// <summary>
        /// Flag to where CamTile should be positioned
        /// </summary>
        public Position UIPosition
        {
            get { return Position.FullScreen; }
        }

        /// <summary>
        /// Flag to set fill color of default logo image
        /// </summary>
        public Brush UIFill
        {
            get { return null; }
        }

        /// <summary>
        /// Flag to set stroke color of default logo image
        /// </summary>
        public Brush UIStroke
        {
            get { return null; }
        }

        /// <summary>
        /// Flag to set stroke thickness of default logo image
        /// </summary>
        public double UIStrokeThickness
        {
            get { return Double.NaN; }
        }

        /// <summary>
        /// On position adjustment request
        /// </summary>
        /// <param name="tileRect">Rectangle of tile</param>
        /// <param name="tileUIRect">Rectangle of tile UI</param>
        public void AdjustUI(Rect tileRect, Rect tileUIRect)
        {
        }

        /// <summary>
        /// Called when switching between Default and Full Screen applet
        /// </summary>
        public void HideUI()
        {
            camTileUI.HideUI();
        }

        /// <summary>
        /// function called for closing the window
        /// </summary>
        /// <param name="args">Contains the request from the Tile</param>
        private void OnClosingUI(ClosingUIEventArgs args)
        {
            // The delegate is null when nothing is subscribed.
            if (closingUIEvent != null)
            {
                closingUIEvent(this, args);
            }
        }
    }
}
