// Stand-in for the Spire.Barcode package, which NuGet does not serve. It holds only the members
// that InvoiceData calls and hands the Code 128 encoding to ZXing.Net 0.16.11.
using System.Drawing;
using ZXing;
using ZXing.Common;
using ZXing.Rendering;

namespace Spire.Barcode
{
    public enum Code128SetMode
    {
        Auto
    }

    public enum BarCodeType
    {
        Code128
    }

    public interface IBarcodeSettings
    {
        Color BackColor { get; set; }
        string Data { get; set; }
        Code128SetMode Code128SetMode { get; set; }
        BarCodeType Type { get; set; }
        bool AutoResize { get; set; }
    }

    #region class BarcodeSettings
    /// <summary>
    /// What BarCodeGenerator draws: the data, the symbology and the background.
    /// </summary>
    public class BarcodeSettings : IBarcodeSettings
    {
        public Color BackColor { get; set; }
        public string Data { get; set; }
        public Code128SetMode Code128SetMode { get; set; }
        public BarCodeType Type { get; set; }
        public bool AutoResize { get; set; }
    }
    #endregion

    #region class BarCodeGenerator
    /// <summary>
    /// Draws the barcode of the settings' Data, with the data as text beneath it. The width follows
    /// the data, one pixel a module; ZXing picks the Code 128 code sets itself.
    /// </summary>
    public class BarCodeGenerator
    {
        private IBarcodeSettings settings;

        public BarCodeGenerator(IBarcodeSettings settings)
        {
            this.settings = settings;
        }

        public Image GenerateImage()
        {
            BarcodeWriter writer = new BarcodeWriter();
            writer.Format = BarcodeFormat.CODE_128;
            writer.Options = new EncodingOptions() { Height = 50, Margin = 10 };
            writer.Renderer = new BitmapRenderer() { Background = this.settings.BackColor };
            return writer.Write(this.settings.Data);
        }
    }
    #endregion
}
