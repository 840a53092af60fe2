/*
 * Checks four helpers the program's pages rely on: composite zoom commands that forward to a
 * zoomable view, a list builder that types dragged items by their nearest shared base class, a
 * chunking partitioner for parallel loops, and the ordering of context-menu commands by their
 * before and after metadata. Each test builds its own inputs, with ZoomView and MenuCommand as the
 * only shared fixtures, so no state passes from one test to another.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Fb2Library.Commands;
using Fb2Library.Controls.DragDrop;
using Fb2Library.Utils;
using Xunit;

namespace Fb2Library.Tests
{
    public class PagesTests
    {
        // A reader-like view: zoom steps of 10 between 50 and 200.
        private sealed class ZoomView : IZoomableView
        {
            public event EventHandler CanIncreaseZoomChanged;
            public event EventHandler CanDecreaseZoomChanged;
            public event EventHandler ZoomChanged;
            public event EventHandler CanZoomChanged;

            private double zoom = 100;

            public bool CanIncreaseZoom { get { return zoom < 200; } }
            public bool CanDecreaseZoom { get { return zoom > 50; } }
            public bool CanZoom { get; set; }

            public double Zoom
            {
                get { return zoom; }
                set
                {
                    // Both flags are read before the write so their change events fire only when a
                    // bound is crossed: 190 to 200 raises CanIncreaseZoomChanged, while 100 to 110
                    // raises only ZoomChanged, which fires on every set.
                    bool couldIncrease = CanIncreaseZoom, couldDecrease = CanDecreaseZoom;
                    zoom = value;
                    ZoomChanged?.Invoke(this, EventArgs.Empty);
                    if (couldIncrease != CanIncreaseZoom) CanIncreaseZoomChanged?.Invoke(this, EventArgs.Empty);
                    if (couldDecrease != CanDecreaseZoom) CanDecreaseZoomChanged?.Invoke(this, EventArgs.Empty);
                }
            }

            public void IncreaseZoom() { Zoom += 10; }
            public void DecreaseZoom() { Zoom -= 10; }
            /// <summary>
            /// CanZoom is a plain property with no event of its own, so a test that changes it must
            /// call this for listeners such as ZoomCommand to notice.
            /// </summary>
            public void RaiseCanZoomChanged() { CanZoomChanged?.Invoke(this, EventArgs.Empty); }
        }

        [Fact]
        public void ZoomCommandsRegisteredInTheWindowsCompositesDriveTheView()
        {
            // As Fb2Reader registers its commands in MainWindow.ZoomInCommand, ZoomOutCommand and ZoomCommand.
            var view = new ZoomView { CanZoom = true };
            // Each composite holds a single registered command, so its Execute, CanExecute and
            // BindableValue come from that one command.
            var zoomIn = new CompositeCommand();
            var zoomOut = new CompositeCommand();
            var zoom = new CompositeCommand();
            zoomIn.RegisterCommand(new ZoomInCommand(view));
            zoomOut.RegisterCommand(new DecreaseZoomCommand(view));
            zoom.RegisterCommand(new ZoomCommand(view));

            zoomIn.Execute(null);
            Assert.Equal(110d, view.Zoom);
            // The composite is expected to carry the registered ZoomCommand's value, which follows
            // view.Zoom after the step from 100 to 110.
            Assert.Equal(110d, zoom.BindableValue);

            // Setting 195 directly and stepping up lands on 205, above the bound, so zoom-in can
            // no longer execute; one step down to 195 makes it executable again.
            zoom.Execute(195d);
            zoomIn.Execute(null);
            Assert.Equal(205d, view.Zoom);
            Assert.False(zoomIn.CanExecute(null));
            zoomOut.Execute(null);
            Assert.True(zoomIn.CanExecute(null));
        }

        [Fact]
        public void ZoomCommandTakesOnlyADoubleAndFollowsTheViewsCanZoom()
        {
            var view = new ZoomView { CanZoom = true };
            var command = new ZoomCommand(view);
            int valueChanges = 0, canExecuteChanges = 0;
            command.BindableValueChanged += delegate { valueChanges++; };
            command.CanExecuteChanged += delegate { canExecuteChanges++; };

            // Neither a boxed int nor a string is accepted; only a double moves the view, so Zoom
            // stays at 100 and no value change is raised.
            command.Execute(150);
            command.Execute("150");
            Assert.Equal(100d, view.Zoom);
            Assert.Equal(0, valueChanges);

            // A change made on the view itself, not through the command, still raises
            // BindableValueChanged once, so the command is following the view's ZoomChanged.
            view.Zoom = 120;
            Assert.Equal(1, valueChanges);
            Assert.Equal(120d, command.BindableValue);

            view.CanZoom = false;
            // The command's CanExecuteChanged is expected to fire once, relayed from the view's
            // CanZoomChanged.
            view.RaiseCanZoomChanged();
            Assert.Equal(1, canExecuteChanges);
            Assert.False(command.CanExecute(null));
        }

        private class Folder { }
        private sealed class CollectionFolder : Folder { }
        private sealed class SmartFolder : Folder { }

        [Fact]
        public void SeveralDraggedItemsAreListedUnderTheirCommonBaseClass()
        {
            // CollectionFolder and SmartFolder meet at Folder, so the three items go into a
            // List<Folder> rather than a list of object.
            IList list = TypeUtilities.CreateDynamicallyTypedList(new object[] { new CollectionFolder(), new SmartFolder(), new CollectionFolder() });

            Assert.IsType<List<Folder>>(list);
            Assert.Equal(3, list.Count);
            // Items of one type give that type; a folder and a string share only object.
            Assert.Equal(typeof(CollectionFolder), TypeUtilities.GetCommonBaseClass(new[] { new CollectionFolder(), new CollectionFolder() }));
            Assert.Equal(typeof(object), TypeUtilities.GetCommonBaseClass(new object[] { new CollectionFolder(), "text" }));
        }

        [Fact]
        public void ChunkPartitionerHandsOutEveryItemOnceUnderItsPosition()
        {
            // The items 100 to 122 sit at indexes 0 to 22, so every key k must carry 100 + k; with
            // a chunk size of 4 the 23 items make five full chunks and a last one of 3.
            int[] source = Enumerable.Range(100, 23).ToArray();
            foreach (var partitioner in new[] { ChunkPartitioner.Create(source, 4), ChunkPartitioner.Create(source, 1, 8) })
            {
                var seen = new List<KeyValuePair<long, int>>();
                // Three partitions are drained one after another on this thread, so the test
                // checks coverage and keys, not concurrent hand-out.
                foreach (IEnumerator<KeyValuePair<long, int>> partition in partitioner.GetOrderablePartitions(3))
                {
                    using (partition)
                    {
                        while (partition.MoveNext())
                        {
                            seen.Add(partition.Current);
                        }
                    }
                }
                // The count match, each key indexing its own value, and the sorted keys being
                // exactly 0 to 22 together show that no item is lost or handed out twice.
                Assert.Equal(source.Length, seen.Count);
                Assert.All(seen, pair => Assert.Equal(source[pair.Key], pair.Value));
                Assert.Equal(Enumerable.Range(0, source.Length).Select(i => (long)i), seen.Select(pair => pair.Key).OrderBy(k => k));
            }
        }

        [Fact]
        public void ChunkPartitionerRejectsChunkSizesBelowOne()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => ChunkPartitioner.Create(new int[0], 0));
            // The two-size overload refuses a second size smaller than the first, here 2 after 4.
            Assert.Throws<ArgumentOutOfRangeException>(() => ChunkPartitioner.Create(new int[0], 4, 2));
        }

        /// <summary>
        /// Only the metadata is real: every metadata key gets an array, empty where unused, and the
        /// lazy value is null because sorting reads nothing but the metadata.
        /// </summary>
        private static Lazy<ICommand, ICommandMetadataView> MenuCommand(string name, string after = null, string before = null)
        {
            var metadata = new Dictionary<string, object>
            {
                { "Name", new[] { name } }, { "LabelTitle", new string[0] }, { "LabelDescription", new string[0] },
                { "ResourceType", new Type[0] }, { "LabelTemplate", new object[0] }, { "SmallImageSource", new string[0] },
                { "LargeImageSource", new string[0] }, { "BeginGroup", new bool[0] },
                { "AfterCommand", after == null ? new string[0] : new[] { after } },
                { "BeforeCommand", before == null ? new string[0] : new[] { before } },
                { "CommandParameter", new string[0] }, { "KeyTipKey", new string[0] }, { "IsCheckable", new bool[0] },
            };
            return new Lazy<ICommand, ICommandMetadataView>(() => null, new CommandMetadataView(metadata));
        }

        [Fact]
        public void ContextMenuCommandsFollowTheNeighboursTheirMetadataNames()
        {
            // As the authors, genres and series pages build their context menus from the exported commands.
            var imported = new[]
            {
                MenuCommand("Copy", after: "Open"),
                MenuCommand("Delete", after: "Rename"),
                MenuCommand("Open"),
                MenuCommand("Properties", before: "Open"),
                MenuCommand("Paste", after: "Open"),
                MenuCommand("Export", after: "Missing"),
                MenuCommand("Rename"),
            };

            var order = CommandCollectionHelper.Sort(imported).Select(c => c.Metadata.Name[0]).ToArray();

            // Properties is placed before Open, Copy and Paste follow Open in their input order,
            // Delete follows Rename, and Export, whose neighbour is not among the commands, ends
            // up last.
            Assert.Equal(new[] { "Properties", "Open", "Copy", "Paste", "Rename", "Delete", "Export" }, order);
        }
    }
}
