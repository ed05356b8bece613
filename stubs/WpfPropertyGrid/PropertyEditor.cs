// Stand-in for the WPF property grid library, which NuGet does not serve here: written from the
// calls that WPFFormDesigner makes, with only those members.
namespace System.Windows.Controls.WpfPropertyGrid
{
    /// <summary>
    /// An extended editor for one property of one type: its row gets a button that opens the
    /// template in a tab of its own.
    /// </summary>
    public class PropertyEditor
    {
        public Type DeclaringType { get; set; }

        public string PropertyName { get; set; }

        public DataTemplate ExtendedTemplate { get; set; }
    }
}
