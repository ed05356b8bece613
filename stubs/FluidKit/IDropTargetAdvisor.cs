// Stand-in for the drag-and-drop helpers of the FluidKit library, which NuGet does not serve
// here: written from the calls that WPFFormDesigner makes, with only those members.
using System.Windows;

namespace FluidKit.Helpers.DragDrop
{
    /// <summary>
    /// Tells DragDropManager which data a drop target takes, and completes a drop on it.
    /// </summary>
    public interface IDropTargetAdvisor
    {
        UIElement TargetUI { get; set; }

        bool IsValidDataObject(IDataObject obj);

        void OnDropCompleted(IDataObject obj, Point dropPoint);
    }
}
