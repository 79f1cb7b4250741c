/*
 * Holds adjustment ratios for the red, green, blue and alpha channels; each property setter clamps
 * its value to the range -1 to 1, and the instance can report whether every ratio is zero.
 */
using Microsoft.Xna.Framework;

namespace TinyEngine
{
    public class ColorAdjustmentRatio
    {
        private float r;
        private float g;
        private float b;
        private float a;

        #region Constructors

        public ColorAdjustmentRatio()
        {
        }

        public ColorAdjustmentRatio(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        #endregion Constructors

        #region Properties

        public float A
        {
            get { return a; }
            // Clamping example: setting 1.5 stores 1, setting -2 stores -1.
            set { a = MathHelper.Clamp(value, -1f, 1f); }
        }

        public float B
        {
            get { return b; }
            set { b = MathHelper.Clamp(value, -1f, 1f); }
        }

        public float R
        {
            get { return r; }
            set { r = MathHelper.Clamp(value, -1f, 1f); }
        }

        public float G
        {
            get { return g; }
            set { g = MathHelper.Clamp(value, -1f, 1f); }
        }

        /// <summary>
        /// Uses exact float comparison, so a value such as 0.0001 counts as non-zero; an instance
        /// from the parameterless constructor reports true.
        /// </summary>
        public bool IsZero { get { return a == 0f && r == 0f && g == 0f && b == 0f; } }

        public override string ToString()
        {
            // Invariant formatting keeps the decimal separator a period, so the commas between
            // values stay unambiguous; the order is r, g, b, a, e.g. "0.5,0,-1,1".
            return System.FormattableString.Invariant($"{r},{g},{b},{a}");
        }

        #endregion Properties
    }
}
