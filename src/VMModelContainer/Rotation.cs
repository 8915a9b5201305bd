namespace VMModelContainer
{
    /// <summary>
    /// A camera's view rotation as four values, written out in the order A, B, C, D.
    /// </summary>
    public class Rotation
    {
        public double A;
        public double B;
        public double C;
        public double D;

        public Rotation(double a, double b, double c, double d)
        {
            A = a;
            B = b;
            C = c;
            D = d;
        }
    }
}
