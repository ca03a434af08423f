/*
 * Holds a frame width and height with an optional code name and aspect ratio, and formats them
 * back as a WxH string. The public constructor looks the code up from the size through FrameSizes.
 * The internal constructors take the code, and optionally a FrameRatio, as given.
 */
using System;
using System.Windows;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Klasa jest używana w mapowaniu ciągów 640x480 na zmienne 640 i 480 oraz
    /// udostępnieniu innym klasą interfejsu get dla właściwości Width i Height
    /// </summary>
    class FrameSize 
    {
        string               _code       = null;
        int                  _height     = 0;
        int                  _width      = 0;

        /// <summary>
        /// Null unless passed to the four-argument constructor; AspectRatio then computes the ratio
        /// from the size instead.
        /// </summary>
        FrameRatio           _aspect     = null;

        public int Height
        {
            get { return this._height; }
        }
        public int Width
        {
            get { return this._width; }
        }
        public string Code
        {
            get { return _code ; }
        }

        public double AspectRatio
        {
            get 
            {
                if (_aspect != null )
                    return _aspect.AspectRatio;

                // Without an explicit ratio, width divided by height is truncated to four
                // decimals: 640x480 gives 1.33333 × 10000 = 13333, then 13333 / 10000 = 1.3333.
                return (Int32)((((double)this.Width / this.Height) * 10000)) / 10000d;
            }
        }

        public FrameRatio FrameAspectRatio
        {
            get { return _aspect; }
        }
        public FrameSize(Int32 width , Int32 height)
        {
            _code = TryGetCode(width, height);        
            _height = height;
            _width = width;
        }
        internal FrameSize(string code ,Int32 width, Int32 height)
        {
            _code = code;
            _height = height;
            _width = width;
        }
        internal FrameSize(string code, Int32 width, Int32 height,FrameRatio aspect)
            : this(code,width,height)
        {
            _aspect = aspect;
        }
        /// <summary>
        /// Próbuje określić nazwę 800x600 ( VGA )
        /// </summary>
        internal static string TryGetCode(Int32 width,Int32 height)
        {
        	return FrameSizes.GetCodeBySize( width, height );
        }
        
        /// <summary>
        /// Tworzy ciąg znaków na podstawie otrzymanych danych [Width]x[Height]
        /// </summary>
        public override String ToString()
        {
            // Formatting with the invariant culture keeps the text independent of the current
            // culture, giving for example 640x480.
            return _width.ToString(System.Globalization.CultureInfo.InvariantCulture) + "x"
                             + _height.ToString(System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
