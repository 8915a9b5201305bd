using System;
using System.Linq;
using Autodesk.Revit.UI;
using ProcessLauncher;
using Xunit;

namespace Revit_ARVR.Tests
{
    public class StartupTests
    {
        [Fact]
        public void OnStartup_GivesOnePanelWhoseButtonsNameTheAddInsCommands()
        {
            UIControlledApplication application = new UIControlledApplication();

            Assert.Equal(Result.Succeeded, new Revit_ARVR.App().OnStartup(application));

            // Every item must be a PushButton, and each ClassName must resolve in the add-in's
            // assembly to an IExternalCommand. A misspelled name gives a null type, which fails
            // the check with that name as the message.
            PushButton[] buttons = application.GetRibbonPanels().Single().GetItems().Cast<PushButton>().ToArray();
            Assert.Equal(3, buttons.Length);
            foreach (PushButton button in buttons)
            {
                Type command = typeof(Revit_ARVR.App).Assembly.GetType(button.ClassName);
                Assert.True(typeof(IExternalCommand).IsAssignableFrom(command), button.ClassName);
            }
            Assert.Equal("ThreeDViewExport.ThreeDExportCommand", buttons[0].ClassName);
        }

        [Fact]
        public void WebButton_SucceedsWhenThePageCannotOpen()
        {
            string message = "";
            Result result = new OpenProcessCommand().Execute(Model.CommandData(Model.Open("{}")), ref message, null);
            Assert.Equal(Result.Succeeded, result);
        }
    }
}
