/*
 * Sets a CalculateVolumeAndArea flag on a document through reflection, choosing between two lookup
 * routes depending on whether the API assembly contains a class named FormatOptions.
 */
using Autodesk.Revit.DB;
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB.Analysis;

namespace Revit_Common
{
    public static class openVolumeProperty
    {
        public static bool CalculateVolumeArea2(this Document doc, bool value)
        {
            // Scans every type in the assembly that defines Document; only the first class named
            // FormatOptions is used.
            List<Type> type = doc.GetType().Assembly
                .GetTypes()
                .Where
                (t => t.IsClass
                && t.Name == "FormatOptions").ToList();

            if (type.Count > 0)
            {
                Type FormatOptions = type[0];

                object[] arguments = new object[] { doc };

                // Parameter types come from doc's runtime type, so GetMethod must find an overload
                // taking exactly that type; the null target makes Invoke call it as static.
                Type[] typeArray = arguments.Select(w => w.GetType()).ToArray();

                MethodInfo methodInfo = FormatOptions.GetMethod("CalculateVolumeArea", typeArray);
                var areaVolumeSettings = methodInfo.Invoke(null, arguments);

                PropertyInfo propertyInfo = areaVolumeSettings.GetType().GetProperty("CalculateVolumeAndArea");
                propertyInfo.SetValue(areaVolumeSettings, value, null);
            }
            else
            {
                //Document의 Settings라는 속성(Property)에서 getValue됨
                var instanceSetting = doc.Settings.GetType().GetProperty("GetCategorySettings").GetValue(doc.Settings, null);

                // The GetCategorySettings value is replaced by its Area property, and the flag is
                // set on that object.
                instanceSetting = instanceSetting.GetType().GetProperty("Area").GetValue(instanceSetting, null);
                PropertyInfo formatinfo2 = instanceSetting.GetType().GetProperty("CalculateVolumeAndArea");
                formatinfo2.SetValue(instanceSetting, value, null);
            }
            // The input flag is returned unchanged on both routes, not read back.
            return value;
        }
    }
}
