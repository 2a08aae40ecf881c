// Stand-in for the ZXing.Net.Mobile.Forms plug-in (not served by NuGet here): the barcode view keeps its
// value and encodes it with ZXing.Net into a bit matrix, which the phone stand-in can show.
using Xamarin.Forms;
using ZXing;
using ZXing.Common;

namespace ZXing.Net.Mobile.Forms
{
    public class ZXingBarcodeImageView : Image
    {
        string barcodeValue;
        public BarcodeFormat BarcodeFormat { get; set; }
        public EncodingOptions BarcodeOptions { get; set; } = new EncodingOptions();
        public BitMatrix Matrix { get; private set; }

        public string BarcodeValue
        {
            get => barcodeValue;
            set
            {
                barcodeValue = value;
                Matrix = string.IsNullOrEmpty(value) ? null : new MultiFormatWriter().encode(value, BarcodeFormat, BarcodeOptions.Width, BarcodeOptions.Height, BarcodeOptions.Hints);
                OnPropertyChanged();
            }
        }
    }
}
