/*
 * Holds a decoded image as a row-major pixel array and decides for each pixel whether it prints
 * black.
 */
namespace Com.VelsaTia
{
    /// <summary>
    /// 位图，像素按行存放
    /// </summary>
    public class PrintBitmap
    {
        public PrintBitmap(int width, int height, PrintBitmapPixel[] pixels)
        {
            Width = width;
            Height = height;
            Pixels = pixels;
        }

        public int Width { get; private set; }

        public int Height { get; private set; }

        public PrintBitmapPixel[] Pixels { get; private set; }

        /// <summary>
        /// 像素是否打印为黑点
        /// </summary>
        public bool IsBlack(int x, int y)
        {
            // The index is row times Width plus column, so Pixels must hold at least Width*Height
            // entries.
            PrintBitmapPixel p = Pixels[y * Width + x];
            // A pixel is black when its three channels sum to less than 384, an average under 128;
            // for example 100,100,100 is black and 200,150,40 is not.
            return p.P0 + p.P1 + p.P2 < 384;
        }
    }
}
