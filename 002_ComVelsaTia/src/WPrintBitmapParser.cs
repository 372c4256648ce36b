/*
 * Turns an image file or a text into a PrintBitmap, a row-major array of red, green and blue
 * pixels with width times height entries. ParseImage reads the picture pixel by pixel through
 * GetPixel. ParseQRCode encodes the text with QRCoder at error-correction level M and makes one
 * pixel per module.
 */
using System.Drawing;
using QRCoder;

namespace Com.VelsaTia
{
    /// <summary>
    /// 图片由System.Drawing读取，二维码由QRCoder生成；像素P0、P1、P2为红、绿、蓝
    /// </summary>
    public class WPrintBitmapParser : IPrintBitmapParser
    {
        public PrintBitmap ParseImage(string path)
        {
            using (Bitmap bitmap = new Bitmap(path))
            {
                // One entry per pixel, filled row by row, so the pixel at (x, y) lives at index y
                // * Width + x.
                PrintBitmapPixel[] pixels = new PrintBitmapPixel[bitmap.Width * bitmap.Height];
                for (int y = 0; y < bitmap.Height; y++)
                {
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        Color c = bitmap.GetPixel(x, y);
                        // 透明处按白色
                        if (c.A < 128) c = Color.White;
                        // For a 100-pixel-wide image, pixel (3, 2) lands at 2 * 100 + 3 = 203.
                        pixels[y * bitmap.Width + x] = new PrintBitmapPixel { P0 = c.R, P1 = c.G, P2 = c.B };
                    }
                }
                return new PrintBitmap(bitmap.Width, bitmap.Height, pixels);
            }
        }

        public PrintBitmap ParseQRCode(string content)
        {
            using (QRCodeGenerator generator = new QRCodeGenerator())
            using (QRCodeData data = generator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
            {
                // The module matrix is square, so its row count is both the width and the height
                // of the bitmap.
                int size = data.ModuleMatrix.Count;
                PrintBitmapPixel[] pixels = new PrintBitmapPixel[size * size];
                for (int y = 0; y < size; y++)
                {
                    for (int x = 0; x < size; x++)
                    {
                        // A dark module becomes black (0 in all three channels) and a light one
                        // becomes white (255).
                        byte v = data.ModuleMatrix[y][x] ? (byte)0 : (byte)255;
                        pixels[y * size + x] = new PrintBitmapPixel { P0 = v, P1 = v, P2 = v };
                    }
                }
                return new PrintBitmap(size, size, pixels);
            }
        }
    }
}
