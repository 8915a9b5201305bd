using System;
using System.Windows.Media.Media3D;
///this class is a pure data containter, supports futher feature development of a platform for sharing VR content
///used to simply move/share data between modules/languages/systems

///general rule for this class is, attempt to make complex object builders that parse structures (builders stored in VMModelUtils namespace)
///the methods that exist within each class, should be used primarily as getters/setters or i/o operators. 
///adding more methods may cause a tighter coupling between this 'simple' data module and the rest of the project, which is not a good idea.
namespace VMModelContainer
{
    public class BoundingBox
    {
        // Members: \\
        //min max
        private Point3D mExtentsMax;
        private Point3D mExtentsMin;

        // Getters/Setters \\
        public Point3D Max
        {
            get { return mExtentsMax; }
            set { mExtentsMax = value; }
        }
        public Point3D Min
        {
            get { return mExtentsMin; }
            set { mExtentsMin = value; }
        }

        /// <summary>
        /// Grows the box to take in every vertex of the part's faces. The box starts at the origin,
        /// so the result always contains the origin; a part with all vertices at x=5..7 gives
        /// Min.X=0, Max.X=7.
        /// </summary>
        public void UpdateBoundingBox(VMPart part)
        {
            foreach (VMFace face in part.faceList)
            {
                foreach (Point3D vertex in face.vertices)
                {
                    // Point3D is a struct, so its fields are set on the backing field; a property
                    // getter would return a copy.
                    mExtentsMax.X = (vertex.X > Max.X ? vertex.X : Max.X);
                    mExtentsMax.Y = (vertex.Y > Max.Y ? vertex.Y : Max.Y);
                    mExtentsMax.Z = (vertex.Z > Max.Z ? vertex.Z : Max.Z);

                    mExtentsMin.X = (vertex.X < Min.X ? vertex.X : Min.X);
                    mExtentsMin.Y = (vertex.Y < Min.Y ? vertex.Y : Min.Y);
                    mExtentsMin.Z = (vertex.Z < Min.Z ? vertex.Z : Min.Z);
                }
            }
        }
        /// <summary>
        /// The square root is cast to float before rounding, so only about seven significant digits
        /// survive; a 3-4-12 box gives 13.
        /// </summary>
        public double DiagonalLength()
        {
            double w = Max.X - Min.X;
            double d = Max.Y - Min.Y;
            double h = Max.Z - Min.Z;
            return Math.Round((float)Math.Sqrt(w * w + d * d + h * h), 5);
        }
        public Point3D Center()
        {
            return new Point3D((Min.X + Max.X) / 2.0, (Min.Y + Max.Y) / 2.0, (Min.Z + Max.Z) / 2.0);
        }
        /// <summary>
        /// Merges another box into this one, keeping the wider extent on each axis; the argument is
        /// not changed.
        /// </summary>
        public void SetBoundingBox(BoundingBox box)
        {
            mExtentsMax = new Point3D(
                box.Max.X > Max.X ? box.Max.X : Max.X,
                box.Max.Y > Max.Y ? box.Max.Y : Max.Y,
                box.Max.Z > Max.Z ? box.Max.Z : Max.Z
            );
            mExtentsMin = new Point3D(
                box.Min.X < Min.X ? box.Min.X : Min.X,
                box.Min.Y < Min.Y ? box.Min.Y : Min.Y,
                box.Min.Z < Min.Z ? box.Min.Z : Min.Z
            );
        }

        /// <summary>
        /// Gives the same result as Center.
        /// </summary>
        public Point3D GetCenter()
        {
            Point3D pnt = new Point3D();
            pnt.X = (Min.X + Max.X) / 2;
            pnt.Y = (Min.Y + Max.Y) / 2;
            pnt.Z = (Min.Z + Max.Z) / 2;

            return pnt;
        }

        public BoundingBox()
        {
            mExtentsMax = new Point3D();
            mExtentsMin = new Point3D();
        }
    }
}
