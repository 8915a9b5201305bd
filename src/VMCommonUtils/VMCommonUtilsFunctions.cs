using System.Windows.Forms;
using UserInterface;
using ProductSettings;
using System.Windows;
using System.Windows.Media.Media3D;

namespace VMCommonUtils
{
    public class VMCommonUtilsFunctions {
        /// <summary>
        /// Returns false only when the dialog closes with Abort or Cancel; if the prompt is turned
        /// off, or any other result comes back, the conversion goes ahead.
        /// </summary>
        public static bool showSettingDialogAtConvert()
        {
            //========( Show settings dialog at start if default settings box not checked )========\\
            if (CommonSettings.getSettings.CheckBoxDontShowAtConvert == false)
            {
                ProductSettingsDialog settingsDialog = new ProductSettingsDialog();
                System.Windows.Forms.DialogResult result = settingsDialog.ShowDialog();
                settingsDialog.Dispose();

                if (result == System.Windows.Forms.DialogResult.Abort || result == System.Windows.Forms.DialogResult.Cancel)
                {
                    return false;
                }
            }
            return true;
        }
    }
    /// <summary>
    /// A class, so each instance is a separate heap allocation.
    /// </summary>
    public class float3 { //standard vertex data, loads of vertices are stored in memory-- reduce allocation where possible overall
    public float x, y, z;
    public float3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public class tridata {
    //used as manifold with triangle data that is passed through each module
    public int[] VertexIndices;
    private float3 cross(float3 a, float3 b)
    {
        return new float3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
    }
       /// <summary>
       /// Always three indices, one per triangle corner, all zero until set.
       /// </summary>
       public  tridata() { this.VertexIndices = new int[3]; }
    }
}
