/*
 * Renders a string as a small PNG and returns the encoded bytes. Each character is drawn
 * upper-cased in its own random colour from GetRandomColor, using a font loaded from
 * Client/Fonts/Monaco.ttf under the site root.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Drawing.Text;
using System.Threading;

namespace Melleto.Core
{
    public class FunIMG {
        public byte[] Make(string strVal) {
            Bitmap mImage = new Bitmap(50, 19);
            Graphics mGraph = Graphics.FromImage(mImage);
            mGraph.Clear(Color.White);
            mGraph.SmoothingMode = SmoothingMode.Default;
            PrivateFontCollection pfc = new PrivateFontCollection();
            pfc.AddFontFile(SiteDat.Router + "Client/Fonts/Monaco.ttf");
            Font mFont = new Font(pfc.Families[0], 12, FontStyle.Bold, GraphicsUnit.Pixel);
            SolidBrush mBrush = new SolidBrush(GetRandomColor());
            PointF mPoint;
            string strText;
            for (int i = 0; i < strVal.Length; i++) {
                mBrush.Color = GetRandomColor();
                strText = strVal.Substring(i, 1);
                // Characters step 10 pixels apart from x=4, so the 50-pixel-wide bitmap fits five
                // characters: the fifth starts at x=44.
                mPoint = new PointF(i * 10 + 4, 2.0f);
                mGraph.DrawString(strText.ToUpper(), mFont, mBrush, mPoint);
            }
            mBrush.Dispose();
            mGraph.Dispose();
            mFont.Dispose();
            pfc.Dispose();
            MemoryStream mStream = new MemoryStream();
            mImage.Save(mStream, ImageFormat.Png);
            mImage.Dispose();
            byte[] binArray = mStream.ToArray();
            mStream.Flush();
            mStream.Close();
            return binArray;
        }

        private Color GetRandomColor() {
            Random RandomNum_First, RandomNum_Second;
            int intRed, intGreen, intBlue, intDiff;
            // Two clock-seeded generators with a random pause of 0 to 29 ms between them, so every
            // call blocks the thread briefly, once per character in Make plus once for the first
            // brush.
            RandomNum_First = new Random((int)DateTime.Now.Ticks);
            Thread.Sleep(RandomNum_First.Next(30));
            RandomNum_Second = new Random((int)DateTime.Now.Ticks);
            intRed = RandomNum_First.Next(156);
            intGreen = RandomNum_Second.Next(156);
            // Red and green are each 0 to 155, and blue fills what is left of 256, capped at 156.
            // For example, r=100 and g=120 give 36, r=50 and g=30 give 156, and r=150 and g=150
            // give 0.
            intDiff = intRed + intGreen > 256 ? 0 : 256 - intRed - intGreen;
            intBlue = intDiff > 156 ? 156 : intDiff;
            return Color.FromArgb(intRed, intGreen, intBlue);
        }
    }
}
