#region Namespaces

using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using System.Collections;
using System.Collections.Generic;

using ProductSettings;
using System.Runtime.CompilerServices;

#endregion

#region Namespaces

#endregion

namespace VMModelContainer
{
   #region VMPart Class

   public partial class VMPart : VMPartBase
   {
      #region Constants

      #endregion

      #region Member Variables

      public string partName;
      
      private Dictionary<string, string> propertyList;
      
      public List<VMFace> faceList;

      public List<VMLine> lineList;

      public VMMaterial partMaterial;
      
      public List<VMMaterialOffSet> vmMaterialOffSet;
      
      public IList<VMMaterial> faceMaterialList;

      public IList<int> materialIndicesForPDF;

      private bool isSameMaterial;
      private bool isMerged;
      private bool haveTexture;
      #endregion

      #region Properies

      public Dictionary<string, string> PropertyList
      {
          
          get { return propertyList; }
          
          set { propertyList = value; }
      }

      public bool HaveTexture
      {
          get { return haveTexture; }
          set { haveTexture = value; }
      }

      public bool IsSameMaterial
      {
          get { return isSameMaterial; }
          set { isSameMaterial = value; }
      }

      public bool IsMerged
      {
          get { return isMerged; }
          set { isMerged = value; }
      }


      #endregion

      #region Constructor/Destructor

      /// <summary>
      /// An empty part; it holds one material until AddFace keeps a second one apart.
      /// </summary>
      public VMPart(string partName)
      {
         this.partName = partName;
         faceList = new List<VMFace>();
         lineList = new List<VMLine>();
         vmMaterialOffSet = new List<VMMaterialOffSet>();
         faceMaterialList = new List<VMMaterial>();
         materialIndicesForPDF = new List<int>();
         isSameMaterial = true;
      }

      /// <summary>
      /// A copy with lists of its own, so faces can be added to or removed from it without
      /// changing the source part.
      /// </summary>
      public VMPart(VMPart iPart)
      {
         partName = iPart.partName;
         propertyList = iPart.propertyList;
         faceList = new List<VMFace>(iPart.faceList);
         lineList = new List<VMLine>(iPart.lineList);
         partMaterial = iPart.partMaterial;
         vmMaterialOffSet = new List<VMMaterialOffSet>(iPart.vmMaterialOffSet);
         faceMaterialList = new List<VMMaterial>(iPart.faceMaterialList);
         materialIndicesForPDF = new List<int>(iPart.materialIndicesForPDF);
         isSameMaterial = iPart.isSameMaterial;
         isMerged = iPart.isMerged;
         haveTexture = iPart.haveTexture;
         Transformation = iPart.Transformation;
      }

      #endregion

      #region Utility Functions

      #endregion

      #region Member Functions

      /// <summary>
      /// Add a VMFace to the current VMPart
      /// </summary>
      /// <param name="face">Face to be added to VMPart</param>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public void AddFace(VMFace face)
      {        
         if (faceList.Count > 0)
         {
            // first search for an exixting material
            bool found = false;
            int v;
            
            for (v = 0; v < faceList.Count; ++v)
            {
               // Faces are matched by the material's Equals, so the first face found with an equal
               // material receives the geometry. The incoming face object itself is then dropped.
               if (faceList[v].faceMaterial.Equals(face.faceMaterial))
               {
                  found = true;
                  break;
               }
            }
            
            // if found a face with same face material add the vertices
            if (found)
            {
               if (face.vertices != null)
               {
                  // add the number of vertices of the last face
                  // to the indices as an offset
                  int indexStart;
                  int i;

                  indexStart = faceList[v].vertices.Count;

                  for (i = 0; i < face.indices.Count; ++i)
                  {
                     // Each merged index is shifted by the vertex count the target face held
                     // before this append. Example: the target has 4 vertices and the new face has
                     // indices 0,1,2, so 4,5,6 are added. The indices must be added before the
                     // AddRange below, or the offset counts the new vertices too.
                     faceList[v].indices.Add(face.indices[i] + indexStart);
                  }

                  // Vertices are appended only together with their shifted indices. A face whose
                  // vertices are null contributes no geometry, even when its normals or UVs are
                  // merged.
                  faceList[v].vertices.AddRange(face.vertices);
               }

               if (CommonSettings.getSettings.Normals && face.normals != null)
               {
                  // add the number of normals of the last face
                  // to the normal indices as an offset
                  int norStart;
                  int n;

                  norStart = faceList[v].normals.Count;

                  for (n = 0; n < face.normalIndices.Count; ++n)
                  {
                     // Normal indices get the same shift, based on the target's normal count
                     // before the append, so the AddRange must stay after this loop.
                     faceList[v].normalIndices.Add(face.normalIndices[n] + norStart);
                  }

                  faceList[v].normals.AddRange(face.normals);
               }

               if (CommonSettings.getSettings.Texture && face.uvList != null)
                  faceList[v].uvList.AddRange(face.uvList);
            }

            if (!found)
            {
               faceList.Add(face);
            }
         }
         else
         {
            faceList.Add(face);
         }

         // Any textured face, the first one too, marks the part as textured.
         if (face.faceMaterial.TexturePath != "")
            haveTexture = true;

         // Because same-material faces are merged, more than one entry means the part holds at
         // least two distinct materials.
         if (faceList.Count > 1)
            isSameMaterial = false;
      }

      /// <summary>
      /// Share the PartVerticesMap
      /// </summary>
      /// <param name="ioPart">Share PartVerticesMap in ioPart</param>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static void SharePartVerticesMap(
         ref VMPart ioPart)
      {
         for (int f = 0; f < ioPart.faceList.Count; ++f)
         {
            VMFace face =
               VMFace.ShareFaceVerticeMap(ioPart.faceList[f]);

            // Each face is replaced by the face that ShareFaceVerticeMap returns.
            ioPart.faceList[f] = face;
         }
      }

      /// <summary>
      /// Merge all faces with same material into one face.
      /// </summary>
      /// <param name="iPart">Input part which has all the faces.</param>
      /// <returns>Return a part with all the faces of same material merged into one face.</returns>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public static VMPart MergeFaces(VMPart iPart)
      {
         int prevVertexCount = 0;
         VMPart oPart = new VMPart(iPart.partName);
         VMFace face = new VMFace();

         // The property dictionary is shared with the input part, not copied.
         oPart.PropertyList = iPart.PropertyList;

         List<VMFace>.Enumerator e = iPart.faceList.GetEnumerator();
         
         while (e.MoveNext())
         {
            VMFace currentFace = e.Current;
            
            foreach (var v in currentFace.vertices)
            {
               Point3D newP = v;
               Matrix3D m = currentFace.Transformation;

               // Each face's own transformation is applied, so the merged face holds its vertices
               // in part space.
               newP = m.Transform(v);
               
               // Truncate coordinate to Float to keep precision is TV
               newP.X = (float)newP.X;
               newP.Y = (float)newP.Y;
               newP.Z = (float)newP.Z;

               face.vertices.Add(newP);
            }

            // Rewire indices
            for (int vn = 0; vn < currentFace.indices.Count; ++vn)
            {
               // Indices are offset by the total number of vertices of all earlier faces. Example:
               // faces of 4 and 3 vertices give the second face an offset of 4.
               face.indices.Add(currentFace.indices[vn] + prevVertexCount);
            }

            prevVertexCount += currentFace.vertices.Count;
         }

         // The merged face takes the material and materialIndex of the first face. An empty
         // faceList throws here.
         face.faceMaterial = iPart.faceList[0].faceMaterial;
         oPart.faceList.Add(face);
         face.materialIndex = iPart.faceList[0].materialIndex;

         return oPart;
      }

      #endregion
   };


   #endregion
}
