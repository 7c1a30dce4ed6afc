/*
 * Provides a borderless topmost popup that shows a volume reading over the screen for three
 * seconds without taking focus. Show creates the window on first use, hands the state to the
 * subclass through UpdateUI, snapshots the screen area behind the window, shows it and starts a
 * hide timer. On each paint, the snapshot is drawn into an off-screen bitmap, the subclass draws
 * over it through RenderUI, and the result is copied to the window in one step. This makes the
 * popup look see-through.
 */
using System;
using System.Windows.Forms;
using AlneNex.Win32;

using System.Drawing;

namespace AlneNex.SlimKeys.SlimVolume
{
    internal abstract class VolumeLabelWindow : NativeWindow
    {
        private const int SW_HIDE = 0;
        private const int SW_SHOWNOACTIVATE = 4;
        private const int WM_PAINT = 0x000F;
        private const int WM_TIMER = 0x0113;

        /// <summary>
        /// Set once the screen behind the window has been copied for the current showing and
        /// cleared on hide. Each new showing takes a fresh snapshot, while repeated Show calls
        /// during one showing reuse it.
        /// </summary>
        private bool m_backgroundCaptured;
        private Bitmap m_background;
        private Bitmap m_memoryImage;
        private Graphics m_memoryGraphics;

        public abstract int Height { get; }
        
        public abstract int Left { get; }

        public abstract int Top { get; }

        public abstract int Width { get; }
        
        protected abstract void UpdateUI(int volumeLevel, bool mute);

        protected abstract void RenderUI(Graphics graphics);

        protected VolumeLabelWindow()
        {
        }

        public void CreateHandle()
        {
            this.CreateHandle(new CreateParams());
        }

        public override void CreateHandle(CreateParams cp)
        {
            // Extended style flags for the overlay window: never activated, and topmost.
            cp.ExStyle = (int)(WindowExtendedStyles.WS_EX_NOACTIVATE | WindowExtendedStyles.WS_EX_TOPMOST);
            cp.Parent = IntPtr.Zero;
            cp.Style = unchecked((int)0x86000000);
            cp.Height = Height;
            cp.Width = Width;
            cp.X = Left;
            cp.Y = Top;

            // The bitmaps below are sized from Width and Height at this point, so those values
            // must stay fixed while the handle exists.
            base.CreateHandle(cp);

            if (m_background == null)
            {
                m_background = new Bitmap(Width, Height);
            }

            if (m_memoryImage == null)
            {
                m_memoryImage = new Bitmap(Width, Height);
            }

            if (m_memoryGraphics == null)
            {
                m_memoryGraphics = Graphics.FromImage(m_memoryImage);
            }
        }

        public override void DestroyHandle()
        {
            if (m_background != null)
            {
                m_background.Dispose();
                m_background = null;
            }

            if (m_memoryGraphics != null)
            {
                // The Graphics that draws onto m_memoryImage is released before the image itself.
                m_memoryGraphics.Dispose();
                m_memoryGraphics = null;
            }

            if (m_memoryImage != null)
            {
                m_memoryImage.Dispose();
                m_memoryImage = null;
            }

            base.DestroyHandle();
        }

        public void Show(int volumeLevel, bool mute)
        {
            if (Handle == IntPtr.Zero)
            {
                this.CreateHandle();
            }

            if (Handle != IntPtr.Zero)
            {
                this.UpdateUI(volumeLevel, mute);

                // The copy is taken while the window is still hidden and before ShowWindow below,
                // so the snapshot holds what lies under the window rather than the window itself.
                if (!m_backgroundCaptured)
                {
                    m_backgroundCaptured = true;
                    using (Graphics memgfx = Graphics.FromImage(m_background))
                    {
                        memgfx.CopyFromScreen(this.Left, this.Top, 0, 0, m_background.Size);
                    }
                }

                User32.ShowWindow(this.Handle, SW_SHOWNOACTIVATE);
                User32.InvalidateRect(this.Handle, IntPtr.Zero, true);
                // Timer id 0 is used every time, so each Show restarts the 3-second countdown
                // instead of adding another timer.
                User32.SetTimer(this.Handle, UIntPtr.Zero, 3000u, IntPtr.Zero);
            }
        }
        
        protected override void WndProc(ref Message m)
        {
            // Default processing runs first and validates the window; the drawing below then
            // paints the composed image directly onto the window.
            base.WndProc(ref m);
            if (m.Msg == WM_PAINT)
            {
                using (Graphics gfx = Graphics.FromHwnd(this.Handle))
                {
                    m_memoryGraphics.DrawImageUnscaled(m_background, 0, 0);

                    RenderUI(m_memoryGraphics);

                    gfx.DrawImageUnscaled(m_memoryImage, 0, 0);
                }
            }
            else if (m.Msg == WM_TIMER)
            {
                // WParam carries the timer id, so only the id set in Show hides the window, stops
                // the timer and clears the snapshot flag for the next showing.
                if (m.WParam == IntPtr.Zero)
                {
                    User32.KillTimer(this.Handle, UIntPtr.Zero);
                    User32.ShowWindow(this.Handle, SW_HIDE);
                    m_backgroundCaptured = false;
                }
            }
        }
    }
}
