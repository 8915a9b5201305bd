using System;
using Autodesk.Revit.DB;
using ProductSettings;
using VMModelContainer;
using Point3D = System.Windows.Media.Media3D.Point3D;

namespace RevitExport
{
    internal partial class ExportContextCollector
    {
        /// <summary>
        /// Adds every mesh of an element's geometry to the current part: instances through their
        /// symbol geometry, which the transform on top of the stack places, solids face by face.
        /// </summary>
        private void ExportGeometry(GeometryElement geometryElement)
        {
            foreach (GeometryObject geometryObject in geometryElement)
            {
                if (geometryObject is GeometryInstance instance)
                {
                    ExportGeometry(instance.GetSymbolGeometry());
                }
                else if (geometryObject is Solid solid)
                {
                    foreach (Face face in solid.Faces)
                    {
                        ExportMesh(face.Triangulate());
                    }
                }
                else if (geometryObject is Mesh mesh)
                {
                    ExportMesh(mesh);
                }
            }
        }

        /// <summary>
        /// Same steps as OnPolymesh, with the default grey material in place of the current one.
        /// </summary>
        private void ExportMesh(Mesh mesh)
        {
            VMFace face = new VMFace();
            int accuracy = CommonSettings.getSettings.Accuracy;
            foreach (XYZ point in mesh.Vertices)
            {
                XYZ transformed = transformStack.Peek().OfPoint(point);
                face.vertices.Add(new Point3D((float)Math.Round(transformed.X, accuracy), (float)Math.Round(transformed.Y, accuracy), (float)Math.Round(transformed.Z, accuracy)));
            }
            for (int i = 0; i < mesh.NumTriangles; i++)
            {
                MeshTriangle triangle = mesh.get_Triangle(i);
                face.indices.Add((int)triangle.get_Index(0));
                face.indices.Add((int)triangle.get_Index(1));
                face.indices.Add((int)triangle.get_Index(2));
            }
            if (face.vertices.Count <= 0)
            {
                return;
            }
            SetDefaultMaterialColor(ref face);
            if (!materials.Contains(face.faceMaterial))
            {
                materials.Add(face.faceMaterial);
            }
            face.materialIndex = materials.IndexOf(face.faceMaterial);
            currentPart.AddFace(face);
            boundingBox.UpdateBoundingBox(currentPart);
        }
    }
}
