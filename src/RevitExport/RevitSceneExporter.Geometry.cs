using Autodesk.Revit.DB;
using System;
using ProductSettings;
using VMModelContainer;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace RevitExport
{
    internal partial class RevitSceneExporter
    {
        /// <summary>
        /// Adds every mesh of an element's geometry to the current part: instances through their
        /// symbol geometry, which the transform on top of the stack places, solids face by face.
        /// </summary>
        void ProcessGeometryElement(GeometryElement geometry)
        {
            foreach (GeometryObject item in geometry)
            {
                if (item is GeometryInstance)
                    ProcessGeometryElement(((GeometryInstance)item).GetSymbolGeometry());
                else if (item is Solid)
                {
                    foreach (Face face in ((Solid)item).Faces)
                        ProcessMesh(face.Triangulate());
                }
                else if (item is Mesh)
                    ProcessMesh((Mesh)item);
            }
        }

        /// <summary>
        /// Same steps as OnPolymesh, with the default grey material in place of the current one.
        /// </summary>
        void ProcessMesh(Mesh mesh)
        {
            VMFace face = new VMFace();
            int accuracy = CommonSettings.getSettings.Accuracy;

            foreach (XYZ point in mesh.Vertices)
            {
                XYZ transformed = transformStack.Peek().OfPoint(point);
                face.vertices.Add(new Point3D(
                    (float)Math.Round(transformed.X, accuracy),
                    (float)Math.Round(transformed.Y, accuracy),
                    (float)Math.Round(transformed.Z, accuracy)));
            }

            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                face.indices.Add((int)triangle.get_Index(0));
                face.indices.Add((int)triangle.get_Index(1));
                face.indices.Add((int)triangle.get_Index(2));
            }

            if (face.vertices.Count > 0)
            {
                SetDefaultColor(ref face);
                if (!materials.Contains(face.faceMaterial))
                    materials.Add(face.faceMaterial);
                face.materialIndex = materials.IndexOf(face.faceMaterial);
                currentPart.AddFace(face);
                boundingBox.UpdateBoundingBox(currentPart);
            }
        }
    }
}
