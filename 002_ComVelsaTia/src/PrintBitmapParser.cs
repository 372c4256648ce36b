/*
 * Declares a three-byte pixel struct and a parser turning image paths or QR text into PrintBitmap.
 */
using Com.FenvoTo;

namespace Com.VelsaTia
{
    public struct PrintBitmapPixel
    {
        public byte P0;
        public byte P1;
        public byte P2;
    }
    public interface IPrintBitmapParser
    {
        PrintBitmap ParseImage(string path);
        PrintBitmap ParseQRCode(string content);
    }
}
