using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sytemex.Converter.UI.Model
{
    /// <summary>
    /// Gives access to AxHost's protected conversion of an OLE picture into a System.Drawing
    /// image. The class is never created.
    /// </summary>
    internal sealed class PictureDispHost : AxHost
    {
        private PictureDispHost()
            : base(Guid.Empty.ToString())
        {
        }

        /// <summary>
        /// Throws when the object is not an OLE picture (IPicture/IPictureDisp).
        /// </summary>
        internal static new Image GetPictureFromIPicture(object picture)
        {
            return AxHost.GetPictureFromIPicture(picture);
        }
    }
}
