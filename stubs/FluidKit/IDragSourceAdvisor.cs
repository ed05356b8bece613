// Stand-in for the drag-and-drop helpers of the FluidKit library, which NuGet does not serve
// here: written from the calls that WPFFormDesigner makes, with only those members.
using System.Windows;

namespace FluidKit.Helpers.DragDrop
{
    /// <summary>
    /// Tells DragDropManager what a drag source lets go and what it carries.
    /// </summary>
    public interface IDragSourceAdvisor
    {
        DragDropEffects SupportedEffects { get; }

        UIElement SourceUI { get; set; }

        DataObject GetDataObject(UIElement draggedElt);

        void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects);

        bool IsDraggable(UIElement dragElt);

        UIElement GetTopContainer();
    }
}
