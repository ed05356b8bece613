/*
 * Drives the view models' commands with no view attached. Each test builds a MainWindowViewModel
 * through StartApp and then runs a command. It then checks the resulting properties,
 * PropertyChanged names and raised notices. Handlers written in the tests play the view's part.
 * The save handler hands back XAML text through e.Completed. The merge and remove handlers receive
 * the command parameter as e.Data. Saving writes to a temporary file that is deleted afterwards,
 * even when an assertion fails.
 */
using System.IO;
using WPFFormDesigner.ViewModels;
using Xunit;

namespace WPFFormDesigner.Tests
{
    /// <summary>
    /// The jobs' view-model part, through the view models as App joins them.
    /// </summary>
    public class ViewModelJobTests
    {
        /// <summary>
        /// Every test starts here, so the static Instance points at this test's view model and not
        /// at one left by an earlier test.
        /// </summary>
        private static MainWindowViewModel StartApp()
        {
            MainWindowViewModel vm = new MainWindowViewModel();
            MainWindowViewModel.Instance = vm;
            return vm;
        }

        [Fact]
        public void PropertiesCommand_SelectsTheObjectThroughTheMessageBus_AndIgnoresNull()
        {
            MainWindowViewModel vm = StartApp();
            int notices = 0;
            string changed = null;
            vm.SelectedObjectChangedNotice += (sender, e) => notices++;
            vm.PropertyChanged += (sender, e) => changed = e.PropertyName;
            object selected = new object();

            vm.FormDesignerSurfaceVM.PropertiesCommand.Execute(selected);
            // The null call must change nothing: the selection stays the same and the notice count
            // stays at one.
            vm.FormDesignerSurfaceVM.PropertiesCommand.Execute(null);

            Assert.Same(selected, vm.SelectedObject);
            Assert.Equal(1, notices);
            // changed keeps only the last name raised, so SelectedObject must be the final
            // PropertyChanged raised by the selection.
            Assert.Equal("SelectedObject", changed);
        }

        [Fact]
        public void NewFormCommand_PutsANewSurfaceInPlace()
        {
            MainWindowViewModel vm = StartApp();
            FormDesignerSurfaceViewModel old = vm.FormDesignerSurfaceVM;
            string changed = null;
            vm.PropertyChanged += (sender, e) => changed = e.PropertyName;

            vm.NewFormCommand.Execute(null);

            Assert.NotSame(old, vm.FormDesignerSurfaceVM);
            // The replacement surface reports IsNew, and the main view model raises a change for
            // FormDesignerSurfaceVM so bindings pick it up.
            Assert.True(vm.FormDesignerSurfaceVM.IsNew);
            Assert.Equal("FormDesignerSurfaceVM", changed);
        }

        [Fact]
        public void SaveCommand_WritesTheViewsXamlToTheFile_AndClearsIsDirty()
        {
            FormDesignerSurfaceViewModel surface = StartApp().FormDesignerSurfaceVM;
            string path = Path.GetTempFileName();
            try
            {
                surface.IsDirty = true;
                // With no path set, FileName is "FormDesigner", and IsDirty adds a trailing
                // asterisk.
                Assert.Equal("FormDesigner*", surface.FileName);
                surface.FilePath = path;
                Assert.Equal(Path.GetFileName(path) + "*", surface.FileName);
                // Save writes whatever string is passed to Completed into FilePath, so this
                // handler decides the file's contents.
                surface.SaveFormNotice += (sender, e) => e.Completed("<Grid />");
                string changed = null;
                surface.PropertyChanged += (sender, e) => changed = e.PropertyName;

                surface.SaveCommand.Execute(null);

                Assert.Equal("<Grid />", File.ReadAllText(path));
                Assert.False(surface.IsDirty);
                Assert.Equal(Path.GetFileName(path), surface.FileName);
                // Here FileName must be the last property raised after saving, which happens once
                // the asterisk drops.
                Assert.Equal("FileName", changed);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void SaveCommand_WithoutAFilePath_RaisesNoNotice()
        {
            FormDesignerSurfaceViewModel surface = StartApp().FormDesignerSurfaceVM;
            bool raised = false;
            surface.SaveFormNotice += (sender, e) => raised = true;

            // A fresh surface has no FilePath, so Save raises no SaveFormNotice and nothing is
            // written.
            surface.SaveCommand.Execute(null);

            Assert.False(raised);
            // IsDirty was never set here, so the name carries no asterisk.
            Assert.Equal("FormDesigner", surface.FileName);
        }

        [Fact]
        public void MergeAndRemoveCommands_HandTheControlToTheirNotices()
        {
            FormDesignerSurfaceViewModel surface = StartApp().FormDesignerSurfaceVM;
            object control = new object();
            object merged = null;
            object removed = null;
            surface.MergeCellsNotice += (sender, e) => merged = e.Data;
            surface.RemoveControlNotice += (sender, e) => removed = e.Data;

            // Each command passes its parameter unchanged to its own notice, with no type check on
            // the object.
            surface.MergeCellsCommand.Execute(control);
            surface.RemoveControlCommand.Execute(control);

            Assert.Same(control, merged);
            Assert.Same(control, removed);
        }
    }
}
