using System;
using System.Drawing;

namespace MelneRia
{
    public class ColorConversion
    {
        private int[] _hslColor = new int[3];
        /// <summary>
        /// Takes hue in degrees and saturation in percent, using the largest channel as value, then
        /// rebuilds the color with a lightness set by the multiplier. Hue and saturation are
        /// truncated to ints, so the hue can drift by under a degree.
        /// </summary>
        public Color LightenColor(int Red, int Green, int Blue, double LightnessMultiplier)
        {
            double tempH, tempS;

            // convert the supplied RGB color values into the [0,1] range
            double tempR = (double)Red / 255.0;
            double tempG = (double)Green / 255.0;
            double tempB = (double)Blue / 255.0;

            // and calculate the red, green, and blue saturation in comparison to hue
            double minColor = Math.Min(Math.Min(tempR, tempG), tempB);
            double maxColor = Math.Max(Math.Max(tempR, tempG), tempB);

            // calculate the base luminance
            double tempV = maxColor;

            double delta = maxColor - minColor;

            // the color is B&W and can not be filled
            if (maxColor == 0 || delta == 0)
            {
                tempS = 0; tempH = 0;
            }
            else
            {
                // Example: (255,128,0) gives delta 1, S = 1 and hue (0.502 - 0) / 1 × 60 ≈ 30.
                tempS = (delta) / maxColor;

                // find the difference between the max/min colors and the remaining one
                if (tempR == maxColor)
                    tempH = (tempG - tempB) / delta;
                else if (tempG == maxColor)
                    tempH = 2 + (tempB - tempR) / delta;
                else
                    tempH = 4 + (tempR - tempG) / delta;
            }

            // convert the hue into degrees
            tempH = tempH * 60;
            // Negative when red is largest and blue exceeds green: (255,0,128) gives -30, stored
            // as 330.
            if (tempH < 0)
            {
                tempH += 360;
            }

            this._hslColor[0] = (int)tempH;
            this._hslColor[1] = (int)(tempS * 100);
            this._hslColor[2] = (int)Math.Min(100, (tempV + 100) * LightnessMultiplier);

            return this.HslToRgb(this._hslColor);
        }
        /// <summary>
        /// The third value acts as the largest channel in the sector formula. Example: hue 210
        /// gives divideHue 3.5, sector 3 and d 0.5, so R = X, G = Y and B = lightness.
        /// </summary>
        private Color HslToRgb(int[] arrayHslValues)
        {
            double tempR = 0, tempB = 0, tempG = 0,
            // bring the Hue into the [0,360) range
            hueValue = arrayHslValues[0] % 360.0,
            // convert the Saturation into [0,1] range
            saturationValue = arrayHslValues[1] / 100.0,
            // convert the Luminance nto [0,1] range
            luminanceValue = arrayHslValues[2] / 100.0;

            // if the color is B&W
            if (saturationValue == 0)
            {
                tempR = luminanceValue;
                tempB = luminanceValue;
                tempG = luminanceValue;
            }
            else
            {
                // divide the hue into six evenly spaced sections
                double divideHue = hueValue / 60;

                // round the hue and find the distance to the sectino 
                //  that we need the color from
                int distance = (int)Math.Floor(divideHue);
                double d = divideHue - distance;

                // calculate the red, green, and blue colors
                double tempX = luminanceValue * (1 - saturationValue);
                double tempY = luminanceValue * (1 - (saturationValue * d));
                double tempZ = luminanceValue * (1 - (saturationValue * (1 - d)));

                // set the RGB color values in the right order 
                //  based on the distance
                switch (distance)
                {
                    case 0:
                        tempR = luminanceValue;
                        tempG = tempZ;
                        tempB = tempX;
                        break;

                    case 1:
                        tempR = tempY;
                        tempG = luminanceValue;
                        tempB = tempX;
                        break;

                    case 2:
                        tempR = tempX;
                        tempG = luminanceValue;
                        tempB = tempZ;
                        break;

                    case 3:
                        tempR = tempX;
                        tempG = tempY;
                        tempB = luminanceValue;
                        break;

                    case 4:
                        tempR = tempZ;
                        tempG = tempX;
                        tempB = luminanceValue;
                        break;

                    case 5:
                        tempR = luminanceValue;
                        tempG = tempX;
                        tempB = tempY;
                        break;
                }
            } // end else

            // Truncates, so 0.999 becomes 254. Color.FromArgb throws above 255, so lightness must
            // stay at 100 or below, as LightenColor's cap keeps it.
            int tempRInt = (int)(tempR * 255);
            int tempGInt = (int)(tempG * 255);
            int tempBInt = (int)(tempB * 255);

            return Color.FromArgb(tempRInt, tempGInt, tempBInt);
        }

        public float GetBrightness(Color color)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float max = r, min = r;

            if (g > max) max = g;
            if (b > max) max = b;

            if (g < min) min = g;
            if (b < min) min = b;

            // HSL lightness: pure red (255,0,0) gives 0.5.
            return (max + min) / 2;

        }

        // get the Hue value
        public float GetHue(Color color)
        {
            // Greys return early, since d would be zero in the divisions below.
            if (color.R == color.G && color.G == color.B)
            {
                return 0; // 0 makes as angle results 360
            }
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float h = 0,
                 max = r,
                 min = r;

            if (g > max)
                max = g;
            if (b > max)
                max = b;

            if (g < min)
                min = g;
            if (b < min)
                min = b;

            float d = max - min;

            if (r == max)
                h = (g - b) / d;
            else if (g == max)
                h = 2 + (b - r) / d;
            else if (b == max)
                h = 4 + (r - g) / d;


            h *= 60;
            if (h < 0)
                h += 360;
            return h;
        }
        // get Saturation value
        public float GetSaturation(Color color)
        {
            float r = color.R / 255f;
            float g = color.G / 255f;
            float b = color.B / 255f;

            float s = 0,
                 max = r,
                 min = r;

            if (g > max)
                max = g;
            if (b > max)
                max = b;

            if (g < min)
                min = g;
            if (b < min)
                min = b;

            if (max == min) // if max is min then ther is no 'saturation'
                return s; // saturation is 0

            float l = (max + min) / 2; // brightness found 

            // Example: (255,128,128) gives max 1, min 0.502 and l 0.751, so s = 0.498 / 0.498 = 1.
            if (l <= 0.5)
                return (max - min) / (max + min);
            else
                return (max - min) / (2 - max - min);
        }
        public Color GetAdjustedTaskTitleColor(int iARGB)
        {
            Color specifiedColor = Color.FromArgb(iARGB);

            float hue = GetHue(specifiedColor);
            float s = GetSaturation(specifiedColor);
            float brightness = GetBrightness(specifiedColor);

            // The second clause adds only brightness exactly 0.5 with hue from 35 to 80. Pure
            // yellow (255,255,0), at brightness 0.5 and hue 60, is lightened. Pure red, at 0.5 but
            // hue 0, is returned unchanged.
            if (brightness > 0.5 || (brightness >= 0.5 && hue >= 35 && hue <= 80))
            {
                return LightenColor(specifiedColor.R, specifiedColor.G, specifiedColor.B, 0.55);
            }
            else
            {
                return Color.FromArgb(iARGB);
            }




        }
        public static Color DarkenColor(Color baseColor, float darkPercent)
        {
            // darkPercent goes straight to ControlPaint.Dark.
            return System.Windows.Forms.ControlPaint.Dark(baseColor, darkPercent);
        }
    }
}
