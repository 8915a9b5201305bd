namespace VMModelContainer
{
    /// <summary>
    /// One texture coordinate of a face vertex.
    /// </summary>
    public class VMUVPoint
    {
        public float U;
        public float V;

        public VMUVPoint(float u, float v)
        {
            U = u;
            V = v;
        }
    }
}
