/*
 * Flattens a Revit element's parameters into a name-to-text dictionary, turning each storage type
 * into a string and optionally collecting parameter names into a caller-supplied list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Revit_Common
{
    public class RvtProperty
    {
        /// <summary>
        /// PropertyColumn is filled in place and only gains names it lacks, so passing one list for
        /// many elements builds the union of their parameter names. When two parameters share a
        /// definition name, the first value is kept. Any exception stops the loop and the entries
        /// gathered so far are returned.
        /// </summary>
        public Dictionary<string, string> GetProperties(Element element, List<string> PropertyColumn = null)
        {
            Dictionary<string, string> Data = new Dictionary<string, string>();
            try
            {
                foreach (Parameter prop in element.Parameters)
                {
                    // Starting from an empty string also absorbs null from AsString, since
                    // concatenating null in C# adds nothing.
                    string value = "";

                    switch (prop.StorageType)
                    {
                        case StorageType.Double:
                            // AsValueString gives the value formatted with its display units
                            // rather than the raw internal double.
                            value += prop.AsValueString();
                            break;
                        case StorageType.ElementId:
                            var elementid = prop.AsElementId();

                            // For any valid id the referenced element's name is stored; negative
                            // ids, such as the invalid id -1, are stored as the number.
                            if (elementid.IntegerValue >= 0)
                            {
                                value += element.Document.GetElement(elementid).Name;
                            }
                            else
                            {
                                value += elementid.IntegerValue.ToString();
                            }
                            break;
                        case StorageType.Integer:
                            // Yes/No parameters are stored as integers; 0 becomes "false" and any
                            // other value, such as 1, becomes "true".
                            if (ParameterType.YesNo == prop.Definition.ParameterType)
                            {
                                if (prop.AsInteger() == 0) value += "false";
                                else value += "true";
                            }
                            else
                            {
                                value += prop.AsInteger().ToString();
                            }
                            break;
                        case StorageType.String:
                            value += prop.AsString();
                            break;
                        default:
                            // Only storage types not handled above, such as None, reach here and
                            // get a fixed placeholder text.
                            value = "초기값";
                            break;
                    }
                    //파라미터 컬럼 생성
                    if (PropertyColumn != null) if (!PropertyColumn.Contains(prop.Definition.Name)) PropertyColumn.Add(prop.Definition.Name);
                    //파라미터 값 추업
                    if (!Data.ContainsKey(prop.Definition.Name)) Data.Add(prop.Definition.Name, value);
                }
                return Data;
            }
            catch
            {
                return Data;
            }
        }

    }
}
