using System.Windows;
using System.Windows.Media;

namespace WPFFormDesigner.WPFControlUtils
{
    /// <summary>
    /// Walks the visual and logical trees to find an element's ancestors and descendants.
    /// </summary>
    public static class UIHelper
    {
        /// <summary>
        /// Finds the nearest ancestor of type T, up the visual tree, or up the logical tree when
        /// useLogicalTree is true. Gives null when there is none.
        /// </summary>
        public static T FindParent<T>(this DependencyObject element, bool useLogicalTree = false) where T : DependencyObject
        {
            DependencyObject parent = GetParent(element, useLogicalTree);
            while (parent != null && !(parent is T))
            {
                parent = GetParent(parent, useLogicalTree);
            }

            return parent as T;
        }

        /// <summary>
        /// Finds the nearest ancestor of type T up the logical tree, taking the visual parent where
        /// an element has no logical one, as the content of a template has not. Gives null when
        /// there is none.
        /// </summary>
        public static T FindLogicalParent<T>(this DependencyObject element) where T : DependencyObject
        {
            DependencyObject parent = GetLogicalOrVisualParent(element);
            while (parent != null && !(parent is T))
            {
                parent = GetLogicalOrVisualParent(parent);
            }

            return parent as T;
        }

        /// <summary>
        /// Finds the first descendant of type T, down the visual tree, nearer levels first. Gives
        /// null when there is none.
        /// </summary>
        public static T FindFirstChild<T>(this DependencyObject element) where T : DependencyObject
        {
            int count = VisualTreeHelper.GetChildrenCount(element);
            for (int i = 0; i < count; i++)
            {
                if (VisualTreeHelper.GetChild(element, i) is T child)
                {
                    return child;
                }
            }

            for (int i = 0; i < count; i++)
            {
                T descendant = FindFirstChild<T>(VisualTreeHelper.GetChild(element, i));
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        #region Private Methods
        private static DependencyObject GetParent(DependencyObject element, bool useLogicalTree)
        {
            if (useLogicalTree)
            {
                return LogicalTreeHelper.GetParent(element);
            }

            return element is Visual ? VisualTreeHelper.GetParent(element) : null;
        }

        private static DependencyObject GetLogicalOrVisualParent(DependencyObject element)
        {
            return LogicalTreeHelper.GetParent(element) ?? GetParent(element, false);
        }
        #endregion
    }
}
