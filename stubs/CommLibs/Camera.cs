//------------------------------------------------------------------
//
// File: Camera.cs
//
// Contents: Stand-in for the maker's CommLibs.Camera and the camera device,
//           which can't be had. The stand-in camera makes its frames in memory;
//           one application at a time holds it, through a named mutex. The
//           mirror program is %ProgramFiles%\CommLibs\Mirror.exe.
//
//------------------------------------------------------------------
namespace CommLibs.Camera
{
    using System;
    using System.Diagnostics;
    using System.IO;
    using System.Threading;
    using System.Windows.Controls;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// The camera's frames.
    /// </summary>
    public sealed class CamBitmap
    {
        private const uint Width = 640;
        private const uint Height = 480;
        private const int FrameMilliseconds = 33;
        private const string CameraName = @"Local\CommLibsCamera";
        private static readonly CamBitmap ins = new CamBitmap();
        private readonly object bufferLock = new object();
        private byte[] buffer;
        private Mutex holder;
        private volatile bool capturing;
        private DateTime nextFrame;
        private int frame;

        public double CalculatedWidth { get; private set; }

        public double CalculatedHeight { get; private set; }

        public static CamBitmap GetIns()
        {
            return ins;
        }

        public bool Init()
        {
            return CommLibs.Common.DllInvoke.IsCamera();
        }

        public uint GetRegWidth()
        {
            return Width;
        }

        public uint GetRegHeight()
        {
            return Height;
        }

        /// <summary>
        /// Allocates the frame buffer, 32-bit BGR.
        /// </summary>
        public bool CreateMemory()
        {
            lock (bufferLock)
            {
                buffer = new byte[Width * Height * 4];
            }
            return true;
        }

        /// <summary>
        /// Takes the camera and fits its picture into the area; false when another application holds it.
        /// </summary>
        public bool StartCamera(double areaWidth, double areaHeight, uint regWidth, uint regHeight)
        {
            bool createdNew;
            Mutex mutex = new Mutex(true, CameraName, out createdNew);
            if (!createdNew)
            {
                mutex.Dispose();
                return false;
            }
            holder = mutex;
            double scale = Math.Min(areaWidth / regWidth, areaHeight / regHeight);
            CalculatedWidth = regWidth * scale;
            CalculatedHeight = regHeight * scale;
            capturing = true;
            return true;
        }

        public void StopCamera()
        {
            capturing = false;
            if (holder != null)
            {
                holder.ReleaseMutex();
                holder.Dispose();
                holder = null;
            }
        }

        /// <summary>
        /// Fills the buffer with the next frame, waiting for it when asked; black while muted.
        /// </summary>
        public bool GetCurrentBuffer(bool wait)
        {
            if (!capturing)
            {
                return false;
            }
            int delay = (int)(nextFrame - DateTime.UtcNow).TotalMilliseconds;
            if (delay > 0)
            {
                if (!wait)
                {
                    return false;
                }
                Thread.Sleep(delay);
            }
            nextFrame = DateTime.UtcNow.AddMilliseconds(FrameMilliseconds);
            bool muted = new CamMute().CurrentState == 1u;
            lock (bufferLock)
            {
                if (buffer == null)
                {
                    return false;
                }
                frame++;
                for (int y = 0; y < Height; y++)
                {
                    for (int x = 0; x < Width; x++)
                    {
                        int i = (int)(y * Width + x) * 4;
                        buffer[i] = muted ? (byte)0 : (byte)(x + frame * 4);
                        buffer[i + 1] = muted ? (byte)0 : (byte)(y + frame * 2);
                        buffer[i + 2] = muted ? (byte)0 : (byte)((x + y) / 2 - frame);
                    }
                }
            }
            return true;
        }

        public bool CreateBitmapSource(Image image)
        {
            lock (bufferLock)
            {
                if (buffer == null)
                {
                    return false;
                }
                image.Source = CurrentFrame();
            }
            return true;
        }

        /// <summary>
        /// Saves the current frame in the Pictures folder under the next free 4-digit number, and returns it.
        /// </summary>
        public string SaveMyPicture(int dataSize)
        {
            BitmapSource picture;
            lock (bufferLock)
            {
                if (buffer == null)
                {
                    return null;
                }
                picture = CurrentFrame();
            }
            string folder = Path.Combine(Environment.GetEnvironmentVariable("USERPROFILE"), "Pictures");
            Directory.CreateDirectory(folder);
            for (int number = 1; number <= 9999; number++)
            {
                string path = Path.Combine(folder, number.ToString("D4") + ".png");
                if (!File.Exists(path))
                {
                    PngBitmapEncoder encoder = new PngBitmapEncoder();
                    encoder.Frames.Add(BitmapFrame.Create(picture));
                    using (FileStream file = new FileStream(path, FileMode.CreateNew, FileAccess.Write, FileShare.None, dataSize))
                    {
                        encoder.Save(file);
                    }
                    return number.ToString("D4");
                }
            }
            return null;
        }

        private BitmapSource CurrentFrame()
        {
            return BitmapSource.Create((int)Width, (int)Height, 96, 96, PixelFormats.Bgr32, null, buffer, (int)Width * 4);
        }
    }

    /// <summary>
    /// The camera's mute: 1 = ON (muted), 0 = OFF.
    /// </summary>
    public class CamMute
    {
        private static uint state;

        public uint CurrentState
        {
            get { return state; }
        }

        public bool IsSupport()
        {
            return true;
        }

        public bool OnOff()
        {
            state = state == 1u ? 0u : 1u;
            return true;
        }
    }

    /// <summary>
    /// The camera's mode: 0 Normal, 1 Face, 2 Desk.
    /// </summary>
    public class CamMode
    {
        private static uint state;

        public uint CurrentState
        {
            get { return state; }
        }

        public bool IsSupport()
        {
            return true;
        }

        public bool SetNormal()
        {
            state = 0u;
            return true;
        }

        public bool SetFace()
        {
            state = 1u;
            return true;
        }

        public bool SetDesk()
        {
            state = 2u;
            return true;
        }
    }

    /// <summary>
    /// The mirror program.
    /// </summary>
    public class CamMirror
    {
        private static readonly string MirrorPath = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "CommLibs", "Mirror.exe");

        public bool IsSupport()
        {
            return File.Exists(MirrorPath);
        }

        /// <summary>
        /// Starts the mirror program maximized; false on any failure.
        /// </summary>
        public bool LaunchMaxmized()
        {
            try
            {
                ProcessStartInfo info = new ProcessStartInfo(MirrorPath);
                info.WindowStyle = ProcessWindowStyle.Maximized;
                return Process.Start(info) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
