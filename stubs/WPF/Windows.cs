// Stand-in for WPF's BitmapImage and MessageBox (PresentationCore, PresentationFramework), which
// do not run under Mono: the image decodes nothing; the message box is the Windows Forms one.
namespace System.Windows.Media
{
    public abstract class ImageSource
    {
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
        }
    }
}

namespace System.Windows
{
    public static class MessageBox
    {
        public static void Show(string messageBoxText, string caption)
        {
            System.Windows.Forms.MessageBox.Show(messageBoxText, caption);
        }
    }
}
