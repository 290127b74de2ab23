/*
 * Holds an RGB colour as three bytes alongside an HSV form: hue in degrees, and saturation and
 * value from 0 to 100. Each RGB setter converts to HSV, and each HSV setter converts back. Each
 * setter then raises notifications for the properties it affects and the Changed event. Argb,
 * Color and Hex are views over the same three bytes, and HueColour shows the current hue at full
 * saturation and value. Conversions truncate to integers, so setting H after RGB rebuilds the
 * channels from rounded-down S and V: R 200 gives V 78, which converts back to 198.
 */
using System;
using System.Linq;

using Garvelix.UI.Library;
using Garvelix.UI.Library.Extensions;

using System.Windows.Media;

namespace Garvelix.UI.ViewModel.Media
{
    public class Colour : BaseNotify
    {
        /// <summary>
        /// These are shared instances, so setting a property on one changes it everywhere it is
        /// used. For Black, Rgb already equals 0, so the setter's guard skips the update; the HSV
        /// fields keep their zero defaults, which match black.
        /// </summary>
        public static Colour Black = new Colour(0x00000000);
        public static Colour White = new Colour(0x00FFFFFF);
        public static Colour Red = new Colour(0x00FF0000);
        public static Colour Green = new Colour(0x0000FF00);
        public static Colour Blue = new Colour(0x000000FF);


        public Colour() { }

        /// <summary>
        /// Only bits 0 to 23 reach the channels; anything in the top byte is dropped by the byte
        /// casts.
        /// </summary>
        public Colour(uint rgb)
        {
            Rgb = rgb;
        }

        public Colour(Color color)
        {
            Color = color;
        }


        public uint Argb
        {
            get
            {
                // Alpha is always opaque; for example Rgb 0x123456 gives 0xFF123456.
                return 0xFF000000 | Rgb;
            }
        }

        public uint Rgb
        {
            set
            {
                // An unchanged value raises no notifications and no Changed event.
                if (value != Rgb)
                {
                    // Each byte cast keeps the low eight bits of the shifted value: 0x12AB34 gives
                    // R 0x12, G 0xAB, B 0x34.
                    m_R = (byte)(value >> 16);
                    m_G = (byte)(value >> 8);
                    m_B = (byte)(value & 0xFF);

                    // HSV is recomputed before notifying, so listeners that read H, S or V see
                    // values that match the new channels.
                    SyncRgbToHsv();

                    NotifyChanged("R", "G", "B", "Rgb", "Argb");
                    NotifyChanged("H", "S", "V", "HueColour");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return ((uint)m_R << 16) | ((uint)m_G << 8) | ((uint)m_B << 0);
            }
        }
        private byte m_R;
        private byte m_G;
        private byte m_B;

        public byte R
        {
            set
            {
                if (value != m_R)
                {
                    m_R = value;

                    SyncRgbToHsv();

                    NotifyChanged("R", "Rgb", "Argb");
                    NotifyChanged("H", "S", "V", "HueColour");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_R;
            }
        }

        public byte G
        {
            set
            {
                if (value != m_G)
                {
                    m_G = value;

                    SyncRgbToHsv();

                    NotifyChanged("G", "Rgb", "Argb");
                    NotifyChanged("H", "S", "V", "HueColour");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_G;
            }
        }

        public byte B
        {
            set
            {
                if (value != m_B)
                {
                    m_B = value;

                    SyncRgbToHsv();

                    NotifyChanged("B", "Rgb", "Argb");
                    NotifyChanged("H", "S", "V", "HueColour");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_B;
            }
        }

        public Color Color
        {
            get
            {
                Color color = new Color()
                {
                    A = 255,
                    R = m_R,
                    G = m_G,
                    B = m_B
                };

                return color;
            }
            set
            {
                // The mask keeps only the low 24 bits of GetARGB's result, so the incoming alpha
                // never reaches Rgb.
                Rgb = (value.GetARGB() & 0x00FFFFFF);
            }
        }


        public int H
        {
            set
            {
                // The modulo maps 360 to 0 and 400 to 40, but in C# a negative input keeps its
                // sign (-30 % 360 is -30), leaving the Clamp call to bound it.
                value %= 360;
                value = value.Clamp<int>(0, 360);

                if (value != m_H)
                {
                    m_H = value;

                    // RGB is rebuilt from all three HSV members, so a hue change also alters the
                    // channels and hex string.
                    SyncHsvToRgb();

                    NotifyChanged("R", "G", "B", "Rgb", "Argb");
                    NotifyChanged("H", "HueColour");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_H;
            }
        }
        private int m_H = 0;

        public int S
        {
            set
            {
                // Out-of-range saturation is bounded rather than rejected, and then compared with
                // the stored value.
                value = value.Clamp<int>(0, 100);

                if (value != m_S)
                {
                    m_S = value;

                    SyncHsvToRgb();

                    NotifyChanged("R", "G", "B", "Rgb", "Argb");
                    NotifyChanged("S");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_S;
            }
        }
        private int m_S = 0;

        public int V
        {
            set
            {
                value = value.Clamp<int>(0, 100);

                if (value != m_V)
                {
                    m_V = value;

                    SyncHsvToRgb();

                    NotifyChanged("R", "G", "B", "Rgb", "Argb");
                    NotifyChanged("V");
                    NotifyChanged("Hex");
                    NotifyChanged("Color");

                    OnChanged(EventArgs.Empty);
                }
            }
            get
            {
                return m_V;
            }
        }
        private int m_V = 0;

        /// <summary>
        /// Uses the current hue with saturation and value at 100 to give the pure hue; for example
        /// H 120 yields 0, 255, 0.
        /// </summary>
        public Color HueColour
        {
            get
            {
                byte r, g, b;

                HsvToRgb(m_H, 100.0, 100.0, out r, out g, out b);

                Color color = new Color()
                {
                    A = 255,
                    R = r,
                    G = g,
                    B = b
                };

                return color;
            }
        }

        public string Hex
        {
            set
            {
                // A leading '#' is optional, and text that does not parse as hex leaves the colour
                // unchanged; "#FF8000" sets Rgb 0xFF8000.
                value = value.TrimStart(new char[] { '#' });

                uint rgb = 0;
                if (uint.TryParse(value, System.Globalization.NumberStyles.AllowHexSpecifier, null, out rgb))
                {
                    Rgb = rgb;
                }
            }
            get
            {
                // X6 pads to six upper-case hex digits, so Rgb 0x00FF00 reads "#00FF00".
                return string.Format("#{0:X6}", Rgb);
            }
        }

        #region Events

        public event EventHandler Changed;

        /// <summary>
        /// Falls back to an empty delegate, so raising works with no subscribers.
        /// </summary>
        private void OnChanged(EventArgs e)
        {
            (Changed ?? delegate { })(this, e);
        }

        #endregion


        private void SyncRgbToHsv()
        {
            // H is passed by ref because RgbToHsv leaves it untouched for greys and black, so a
            // grey keeps the last hue it had.
            RgbToHsv(m_R, m_G, m_B, ref m_H, ref m_S, ref m_V);
        }

        private void SyncHsvToRgb()
        {
            HsvToRgb(m_H, m_S, m_V, out m_R, out m_G, out m_B);
        }


        /// <summary>
        /// Converts byte channels to an integer hue in degrees and integer percentages, truncating
        /// each. Example: r 255, g 128, b 0 gives max 1, delta 1, v 100, s 100; red is the largest,
        /// so h = 0.502 × 60 ≈ 30.
        /// </summary>
        private static void RgbToHsv(double r, double g, double b,
            ref int h, ref int s, ref int v)
        {
            r /= 255.0;
            g /= 255.0;
            b /= 255.0;

            double min = Math.Min(Math.Min(r, g), b);
            double max = Math.Max(Math.Max(r, g), b);
            double delta = max - min;

            v = (int)(max * 100.0);

            // With max 0 (black) or delta 0 (grey), hue is undefined, so s becomes 0 and h is left
            // as the caller passed it.
            if (max == 0.0 || delta == 0.0)
            {
                s = 0;
            }
            else
            {
                if (r == max)
                {
                    // Hues between magenta and red come out negative here: r 255, g 0, b 128 gives
                    // about -30, which the loop below raises to 330.
                    h = (int)(((g - b) / delta) * 60.0);
                }
                else if (g == max)
                {
                    h = (int)((2.0 + (b - r) / delta) * 60.0);
                }
                else
                {
                    h = (int)((4.0 + (r - g) / delta) * 60.0);
                }

                s = (int)((delta / max) * 100.0);
            }

            while (h < 0) h += 360;
        }

        /// <summary>
        /// Six-sector conversion: h / 60 picks sector i and f is the position within it. p is the
        /// lowest channel level, q falls and t rises across the sector. Every output starts at 0,
        /// so an i matching no case leaves black.
        /// </summary>
        private static void HsvToRgb(double h, double s, double v,
            out byte r, out byte g, out byte b)
        {
            r = 0;
            g = 0;
            b = 0;

            h %= 360.0;
            s /= 100.0;
            v /= 100.0;

            // With no saturation every channel equals value; v 50 gives 127 each after truncating
            // 127.5.
            if (s == 0.0)
            {
                r = g = b = (byte)(v * 255.0);
            }
            else
            {
                double c = (h / 60.0);

                int i = (int)Math.Floor(c);

                double f = c - i;
                double p = v * (1.0 - s);
                double q = v * (1.0 - s * f);
                double t = v * (1.0 - s * (1.0 - f));

                // Example: h 30, s 100, v 100 gives c 0.5, i 0, f 0.5, p 0 and t 0.5, so r 255, g
                // 127, b 0.
                switch (i)
                {
                    case 0:
                        r = (byte)(v * 255.0);
                        g = (byte)(t * 255.0);
                        b = (byte)(p * 255.0);
                        break;

                    case 1:
                        r = (byte)(q * 255.0);
                        g = (byte)(v * 255.0);
                        b = (byte)(p * 255.0);
                        break;

                    case 2:
                        r = (byte)(p * 255.0);
                        g = (byte)(v * 255.0);
                        b = (byte)(t * 255.0);
                        break;

                    case 3:
                        r = (byte)(p * 255.0);
                        g = (byte)(q * 255.0);
                        b = (byte)(v * 255.0);
                        break;

                    case 4:
                        r = (byte)(t * 255.0);
                        g = (byte)(p * 255.0);
                        b = (byte)(v * 255.0);
                        break;

                    case 5:
                        r = (byte)(v * 255.0);
                        g = (byte)(p * 255.0);
                        b = (byte)(q * 255.0);
                        break;
                }
            }
        }
    }
}
