/*
 * Shows a XAML string in a window. The constructor places the text in txt_Serialized and keeps the
 * surface view model passed in, and the close button shuts the window. Two private helpers replace
 * or read a RichTextBox's whole content as plain text.
 */
namespace WPFFormDesigner
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using WPFFormDesigner.ViewModels;

    /// <summary>
    /// Interaction logic for XamlSerializedOutputWindow.xaml
    /// </summary>
    public partial class XamlSerializedOutputWindow : Window
    {
        #region Fields
        private FormDesignerSurfaceViewModel _ViewModel;
        #endregion

        #region Constructors
        public XamlSerializedOutputWindow(string xaml, FormDesignerSurfaceViewModel viewModel)
        {
            // InitializeComponent must run first, because txt_Serialized is created from the
            // markup during this call.
            this.InitializeComponent();

            this._ViewModel = viewModel;
            this.txt_Serialized.Text = xaml;
        }
        #endregion

        #region Event Handlers
        private void btn_Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// This builds a fresh FlowDocument holding one paragraph with one run, so any formatting
        /// in the old content is dropped.
        /// </summary>
        private void SetRichTextBoxText(RichTextBox rtb, string Text)
        {
            // Clear
            rtb.Document.Blocks.Clear();

            // Create and add new paragraph
            Paragraph para = new Paragraph();
            para.Inlines.Add(new Run(Text));
            FlowDocument doc = new FlowDocument();
            doc.Blocks.Add(para);

            // Set Document.
            rtb.Document = doc;
        }

        /// <summary>
        /// Get Rich TextBox Text.
        /// </summary>
        /// <param name="rtb"></param>
        private string GetRichTextBoxText(RichTextBox rtb)
        {
            // The range runs from the document's content start to its content end, so the text of
            // every block is returned.
            TextRange textRange = new TextRange(
    rtb.Document.ContentStart,
    rtb.Document.ContentEnd
);
            return textRange.Text;
        }
        #endregion
        }
}
