/*
 * Declares an empty class with no fields, methods or behaviour of its own.
 */
using System.Windows.Controls;

namespace WPFFormDesigner.WPFControlUtils
{
    public class DragObject
    {
    }
}
