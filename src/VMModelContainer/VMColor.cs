/*
 * Holds an RGBA color as four freely settable floats, opaque white (all 1.0) by default, and
 * compares colors component by component.
 */
using System;

namespace VMModelContainer
{
    public class VMColor : IEquatable<VMColor>
    {
        private float r;
        private float g;
        private float b;
        private float a;

        public VMColor()
        {
            r = 1.0f;
            g = 1.0f;
            b = 1.0f;
            a = 1.0f;
        }

        /// <summary>
        /// Stores the four values exactly as given, with no clamping to the 0 to 1 range.
        /// </summary>
        public VMColor(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public float R { get { return this.r; } set { this.r = value; } }
        public float G { get { return this.g; } set { this.g = value; } }
        public float B { get { return this.b; } set { this.b = value; } }
        public float A { get { return this.a; } set { this.a = value; } }

        /// <summary>
        /// Uses exact float comparison, so two colors that differ only by rounding are not equal.
        /// </summary>
        public bool Equals(VMColor color)
        {
            if (color.r != this.r || color.g != this.g || color.b != this.b || color.a != this.a) return false;
            return true;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }
}
