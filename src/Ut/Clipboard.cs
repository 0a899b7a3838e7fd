namespace ME.Ut
{
    /// <summary>
    /// Class Clipboard
    /// </summary>
    public class Clipboard
    {
        // Only static methods, making the ctor private
        private Clipboard()
        {
        }

        /// <summary>
        /// Checks if the clipboard contains Rich Text
        /// </summary>
        /// <returns>True if RTF data is there, otherwise false</returns>
        public static bool IsRtfInClipboard()
        {
            // Clipboard.GetDataObject must run on an STA thread, so every method here has to be
            // called from one.
            System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
            return clipboardData.GetDataPresent(System.Windows.Forms.DataFormats.Rtf);
        }
        public static bool IsTextInClipboard()
        {
            System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
            return clipboardData.GetDataPresent(System.Windows.Forms.DataFormats.UnicodeText);
        }
        public static bool IsHtmlInClipboard()
        {
            System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
            return clipboardData.GetDataPresent(System.Windows.Forms.DataFormats.Html);
        }

        public static bool IsImageInClipboard()
        {
            System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
            // An image is detected only through the device-independent bitmap format.
            return clipboardData.GetDataPresent(System.Windows.Forms.DataFormats.Dib);
        }

        public static bool IsClipboardEmpty()
        {
            // Empty here means none of the four checked formats is present, so clipboard data in
            // any other format still counts as empty. Each check fetches the clipboard again.
            return !Clipboard.IsRtfInClipboard() && !Clipboard.IsImageInClipboard() && !Clipboard.IsTextInClipboard() && !Clipboard.IsHtmlInClipboard();
        }


        /// <summary>
        /// Gets Unicode text from the clipboard
        /// </summary>
        /// <returns>The text or null if clipboard has no Unicode text data</returns>
        public static string GetTextFromClipboard()
        {
            System.Windows.Forms.IDataObject clipboardData = System.Windows.Forms.Clipboard.GetDataObject();
            // The format name is the same string as DataFormats.UnicodeText, so this agrees with
            // IsTextInClipboard. The cast leaves null as null when that format is absent.
            return (string) clipboardData.GetData("UnicodeText");
        }
    }

}
