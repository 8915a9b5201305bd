/*
 * Turns Revit 3D views into camera records. BuildFor walks a view list and appends one ViewCamera
 * per view to the caller's list. The five-argument constructor reads a view's orientation and
 * section box into position, directions, distance, field of view and a packed text form. When the
 * document's active view is 3D, it becomes the first camera and is taken out of the view list so
 * it is not built twice.
 */
using Autodesk.Revit.DB;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media.Media3D;
using VMModelContainer;

namespace ViewCameras
{
    class ViewCamera : BaseCamera
    {
        public List<View3D> Views3D;
        public Object Context;
        /// <summary>
        /// A clone of the invariant culture. The constructor below also pins its decimal separator
        /// to "." so the packed numbers never contain a stray comma, since commas separate the
        /// fields.
        /// </summary>
        CultureInfo numberCulture;
        public Object Metadata;

        public List<BaseCamera> ChildCameras;
        /// <summary>
        /// Fills no camera data; the exporter creates one this way just to call BuildFor.
        /// </summary>
        public ViewCamera()
        {
            numberCulture = CultureInfo.InvariantCulture.Clone() as CultureInfo;
        }

        /// <summary>
        /// Changes the caller's views3D by removing the active view. Once the active view is 3D,
        /// isActiveView is true for every later camera, which keeps their own names in the
        /// constructor's single-view branch.
        /// </summary>
        public void BuildFor(List<View3D> views3D, Document document, BoundingBox bounds, List<BaseCamera> cameras)
        {
            bool isActiveView = false;
            ViewCamera view = null;
            if (document.ActiveView is View3D)
            {
                isActiveView = true;
                string activeViewName = document.ActiveView.Name;
                view = new ViewCamera(views3D, (View3D) document.ActiveView, bounds, isActiveView, true);

                view.ViewName = "Revit 3D Operator View";
                cameras.Add(view);

                int activeView3dIndex = views3D.FindIndex(candidate => candidate.Name == activeViewName);
                // Only the first view with that name is removed; with no match the list stays as
                // it is.
                if (activeView3dIndex > -1) views3D.RemoveAt(activeView3dIndex);
            }

            for (int index = 0; index < views3D.Count; index++)
            {
                
                view = new ViewCamera(views3D, views3D[index], bounds, isActiveView);
                cameras.Add(view);
            }
        }

        public ViewCamera(List<View3D> views3D, View3D view3D, BoundingBox bounds, bool isActiveView = false, bool fromActiveView = false)
        {
            numberCulture = CultureInfo.InvariantCulture.Clone() as CultureInfo;
            numberCulture.NumberFormat.NumberDecimalSeparator = ".";

            // Any exception is swallowed, leaving whichever properties were already set. A view
            // whose Origin is null gives a camera with no data.
            try
            {
                if (view3D.Origin != null)
                {
                    ViewName = view3D.Name.Replace(",", " -");
                    FieldOfView = 70d;

                    ViewOrientation3D orientation = view3D.GetOrientation();
                    XYZ cameraPosition = orientation.EyePosition;
                    XYZ viewDirection = orientation.ForwardDirection;
                    XYZ upDirection = orientation.UpDirection;
                    XYZ leftDirection = view3D.RightDirection;

                    BoundingBoxXYZ sectionBox = view3D.GetSectionBox();

                    // This is the section box midpoint in the box's own coordinates. The Transform
                    // on the next line maps it into model coordinates before the distance from the
                    // eye is measured.
                    XYZ centerFromView3D = new XYZ((sectionBox.Min.X + sectionBox.Max.X) / 2, (sectionBox.Min.Y + sectionBox.Max.Y) / 2, (sectionBox.Min.Z + sectionBox.Max.Z) / 2);

                    XYZ roomTarget = sectionBox.Transform.OfPoint(centerFromView3D);
                    
                    Distance = Math.Round(cameraPosition.DistanceTo(roomTarget), 3);

                    // For the default "{3D}" view, or when the list holds a single view, the
                    // view's own eye is replaced so the camera frames the whole model bounds.
                    if (view3D.Name == "{3D}" || views3D.Count == 1)
                    {
                        if (!isActiveView) ViewName = "Revit 3D Operator View";

                        centerFromView3D = new XYZ((bounds.Min.X + bounds.Max.X) / 2, (bounds.Min.Y + bounds.Max.Y) / 2, (bounds.Min.Z + bounds.Max.Z) / 2);
                        var newViewDirection = view3D.ViewDirection;

                        var diag = bounds.DiagonalLength();
                        // The eye sits three diagonals from the model centre along ViewDirection.
                        // A diagonal of 10 gives an eye 30 away and a Distance of 30.
                        cameraPosition = new XYZ(
                            centerFromView3D.X + 3 * diag * newViewDirection.X,
                            centerFromView3D.Y + 3 * diag * newViewDirection.Y,
                            centerFromView3D.Z + 3 * diag * newViewDirection.Z
                        );

                        var disTo3d = centerFromView3D - cameraPosition;
                        Distance = Math.Round((float) Math.Sqrt(disTo3d.X * disTo3d.X + disTo3d.Y * disTo3d.Y + disTo3d.Z * disTo3d.Z), 3);

                        // The full angle, 2·atan((diag/2)/Distance). With Distance = 3·diag that is
                        // 2·atan(1/6) ≈ 0.330 rad.
                        var fov = (float) (2d * Math.Atan2(diag / 2, Distance));
                        // Converts radians to degrees: 0.330 rad becomes about 18.9°, replacing
                        // the default 70°.
                        var degreeFov = (float)(180d / Math.PI * fov);
                        FieldOfView = degreeFov;
                    }


                    // Twelve comma-separated values, each rounded to three decimals:
                    // RightDirection, up, forward and eye position, wrapped between "|RCS| " and
                    // "|PCS|". In the single-view branch the forward direction is still the view's
                    // own, while the eye is the recomputed one.
                    TransformationForPdf = "|RCS| " + Math.Round(leftDirection.X, 3).ToString(numberCulture) + "," +
                    Math.Round(leftDirection.Y, 3).ToString(numberCulture) + "," + Math.Round(leftDirection.Z, 3).ToString(numberCulture) + "," +

                    Math.Round(upDirection.X, 3).ToString(numberCulture) + "," + Math.Round(upDirection.Y, 3).ToString(numberCulture) + "," + Math.Round(upDirection.Z, 3).ToString(numberCulture) + "," +

                    Math.Round(viewDirection.X, 3).ToString(numberCulture) + "," + Math.Round(viewDirection.Y, 3).ToString(numberCulture) + "," + Math.Round(viewDirection.Z, 3).ToString(numberCulture) + "," +

                    Math.Round(cameraPosition.X, 3).ToString(numberCulture) + "," + Math.Round(cameraPosition.Y, 3).ToString(numberCulture) + "," + Math.Round(cameraPosition.Z, 3).ToString(numberCulture) +
                    "|PCS|";

                    CameraPosition = new Point3D(cameraPosition.X, cameraPosition.Y, cameraPosition.Z);

                    UpVector = new Vector3D(upDirection.X, upDirection.Y, upDirection.Z);
                    LeftDirection = new Vector3D(leftDirection.X, leftDirection.Y, leftDirection.Z);
                    ViewRotation = new Rotation(0, 1, 0, 0);
                    ViewDirection = new Vector3D(viewDirection.X, viewDirection.Y, viewDirection.Z);

                }
            }
            catch
            {

            }
        }


    }
}
