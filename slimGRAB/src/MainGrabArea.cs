/*
 * Wraps a captured bitmap together with the screen rectangle it came from, exposing both to
 * GrabArea while the area itself starts at the origin with the same size; disposing releases the
 * bitmap.
 */
using System;
using System.Drawing;

namespace AlneNex.SlimKeys.SlimGrab
{
  internal class MainGrabArea : GrabArea, IDisposable
  {
    private Bitmap m_mainImage;
    private Rectangle m_mainRectangle = Rectangle.Empty;

    /// <summary>
    /// For a main rectangle of (100, 50, 800, 600), the base area becomes (0, 0, 800, 600).
    /// </summary>
    public MainGrabArea(Bitmap mainImage, Rectangle mainRectangle)
      : base(new Rectangle(new Point(0), mainRectangle.Size))
    {
      if (mainImage == null)
        throw new ArgumentNullException("mainImage");

      if (mainRectangle.IsEmpty)
        throw new ArgumentException("The main rectangle cannot be empty.", "mainRectangle");

      m_mainImage = mainImage;
      m_mainRectangle = mainRectangle;
    }

    public override Bitmap MainImage
    {
      get { return m_mainImage; }
    }

    public override Rectangle MainRectangle
    {
      get { return m_mainRectangle; }
    }
 
    #region IDisposable Members

    public void Dispose()
    {
      // Nulling the field makes repeated Dispose calls harmless; MainImage then returns null.
      if (m_mainImage != null)
      {
        m_mainImage.Dispose();
        m_mainImage = null;
      }
    }

    #endregion
  }
}
