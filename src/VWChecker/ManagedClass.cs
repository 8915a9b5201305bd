/*
 * Shows a modal OK/Cancel box and writes 1 to the caller's variable for OK, otherwise 2.
 */
using System.Windows.Forms;



namespace VWChecker
{
    public static class ManagedClass
    {
        public static void ShowValue(ref int value)
        {
            if (MessageBox.Show("ha", "ha", MessageBoxButtons.OKCancel) == DialogResult.OK)
            {
                value = 1;
            }
            else
            {
                // Cancel, or closing the box without pressing OK, ends up here.
                value = 2;
            }
        }
    }


}
