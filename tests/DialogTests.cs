/*
 * Drives the settings dialog, the help dialog, the mesh-quality mapping and the file-lock check by
 * calling their handlers and setting their controls directly, with no message loop. The settings
 * are the one process-wide CommonSettings.getSettings instance. A test that changes them puts back
 * the values the other tests expect: level of detail 8, accuracy 4, and the check boxes off.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ProductSettings;
using UserInterface;
using Xunit;

namespace Revit_ARVR.Tests
{
    public class DialogTests
    {
        [Fact]
        public void SettingsDialog_OkStoresItsControlsAndCancelStoresNone()
        {
            CommonSettings settings = CommonSettings.getSettings;
            using (ProductSettingsDialog dialog = new ProductSettingsDialog())
            {
                // The dialog fills its controls from the shared settings when it is constructed,
                // so its level-of-detail control starts at the stored value.
                Assert.Equal(settings.LevelOfDetail, (int)dialog.levelOfDetail.Value);
                dialog.levelOfDetail.Value = 12;
                dialog.accuracy.Value = 2;
                dialog.normals.Checked = true;
                dialog.dontShowAtConvert.Checked = true;

                // Cancel runs first and the settings must still read 8, 4, false, false. This
                // shows the control changes above are held only by the dialog until OK.
                dialog.CancelButton_Click(null, null);
                Assert.Equal(DialogResult.Cancel, dialog.DialogResult);
                Assert.Equal(new object[] { 8, 4, false, false }, new object[] { settings.LevelOfDetail, settings.Accuracy, settings.Normals, settings.CheckBoxDontShowAtConvert });

                // OK writes into the shared settings, so the finally puts the defaults back even
                // when an assertion fails, and later tests still see 8 and 4.
                try
                {
                    dialog.OkButton_Click(null, null);
                    Assert.Equal(DialogResult.OK, dialog.DialogResult);
                    Assert.Equal(new object[] { 12, 2, true, true }, new object[] { settings.LevelOfDetail, settings.Accuracy, settings.Normals, settings.CheckBoxDontShowAtConvert });
                }
                finally
                {
                    settings.LevelOfDetail = 8;
                    settings.Accuracy = 4;
                    settings.Normals = false;
                    settings.CheckBoxDontShowAtConvert = false;
                }
            }
        }

        [Fact]
        public void MeshQuality_RisesOneStepEveryThreeLevelsOfDetail()
        {
            CommonSettings settings = CommonSettings.getSettings;
            try
            {
                // The expected values match (level − 1) / 3 in integer division. For example,
                // levels 1 to 3 give 0, level 8 gives 2, and levels 13 to 15 give 4.
                Assert.Equal(new[] { 0, 0, 0, 1, 1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4 },
                    Enumerable.Range(1, 15).Select(level => { settings.LevelOfDetail = level; return FusionSetting.getMeshQuality(); }));
            }
            finally
            {
                settings.LevelOfDetail = 8;
            }
        }

        [Fact]
        public void Help_OkStoresDontShowAgain()
        {
            using (UserInterface.Help help = new UserInterface.Help(false))
            {
                help.dontShowAgain.Checked = true;
                // OK on the help dialog stores its check box into the shared settings, which are
                // read back after the dialog is disposed.
                help.OkButton_Click(null, null);
            }
            Assert.True(CommonSettings.getSettings.CheckBoxDontShowAtInstruction);
            CommonSettings.getSettings.CheckBoxDontShowAtInstruction = false;
        }

        [Fact]
        public void IsFileLocked_WhileAnotherHandleHoldsTheFile()
        {
            string path = Model.TempPath(".json");
            // The file is written and closed first, so no handle is left and isFileLocked must
            // report false. Opening it again with FileShare.None makes any other open fail, which
            // is the state the check must detect.
            File.WriteAllText(path, "{}");
            Assert.False(FileLock.isFileLocked(path));
            using (File.Open(path, FileMode.Open, FileAccess.Read, FileShare.None))
                Assert.True(FileLock.isFileLocked(path));
        }
    }
}
