/*
 * Stores a window's position, size and state as a configuration section and applies them back to a
 * WPF Window or a TaskDialog. The static constructor builds the five property objects, and
 * Properties returns them. Every accessor reads and writes through the base indexer with those
 * same objects. Save methods copy values from a window into the section. Load methods copy values
 * back only after checking them against the primary screen, so stored geometry that would not fit
 * is skipped.
 */
using System;
using System.Configuration;
using System.Windows;
using Fb2Library.Dialogs;

namespace Fb2Library.Config {
    public class WindowGeometryConfigSection : ConfigurationSection {
        public const string SectionName = "WindowGeometry";

        private static readonly ConfigurationProperty left;
        private static readonly ConfigurationProperty top;
        private static readonly ConfigurationProperty width;
        private static readonly ConfigurationProperty height;
        private static readonly ConfigurationProperty windowState;
        private static readonly ConfigurationPropertyCollection properties;

        /// <summary>
        /// The -1.0 defaults mark a value that has never been saved; StoredSize and IsLocationValid
        /// both treat negatives as invalid.
        /// </summary>
        static WindowGeometryConfigSection() {
            left = new ConfigurationProperty("Left", typeof(double), -1.0, ConfigurationPropertyOptions.None);
            top = new ConfigurationProperty("Top", typeof(double), -1.0, ConfigurationPropertyOptions.None);
            width = new ConfigurationProperty("Width", typeof(double), -1.0, ConfigurationPropertyOptions.None);
            height = new ConfigurationProperty("Height", typeof(double), -1.0, ConfigurationPropertyOptions.None);
            windowState = new ConfigurationProperty("WindowState", typeof(WindowState), WindowState.Normal, ConfigurationPropertyOptions.None);
            properties = new ConfigurationPropertyCollection { left, top, width, height, windowState };
        }

        protected override ConfigurationPropertyCollection Properties {
            get {
                return properties;
            }
        }

        [ConfigurationProperty("Left", DefaultValue = -1.0)]
        public double Left {
            get {
                return (double)base[left];
            }
            set {
                base[left] = value;
            }
        }

        [ConfigurationProperty("Top", DefaultValue = -1.0)]
        public double Top {
            get {
                return (double)base[top];
            }
            set {
                base[top] = value;
            }
        }

        [ConfigurationProperty("Width", DefaultValue = -1.0)]
        public double Width {
            get {
                return (double)base[width];
            }
            set {
                base[width] = value;
            }
        }
        [ConfigurationProperty("Height", DefaultValue = -1.0)]
        public double Height {
            get {
                return (double)base[height];
            }
            set {
                base[height] = value;
            }
        }
        [ConfigurationProperty("WindowState", DefaultValue = WindowState.Normal)]
        public WindowState WindowState {
            get {
                return (WindowState)base[windowState];
            }
            set {
                base[windowState] = value;
            }
        }

        /// <summary>
        /// The stored size; one never saved (the -1 defaults) gives Size.Empty.
        /// </summary>
        private Size StoredSize {
            // This guard is needed because the WPF Size constructor throws on negative values. For
            // example, Width 800 with Height -1 gives Size.Empty, and no load method applies it.
            get { return (Width < 0 || Height < 0) ? Size.Empty : new Size(Width, Height); }
        }

        public void LoadWindowState(Window window) {
            if(window == null) {
                throw new ArgumentNullException("window");
            }
            // Position is applied only when both location and size pass their checks; otherwise a
            // valid size is applied alone and the window keeps its own position. For example, Left
            // 100, Top 50 and 800x600 on a 1920x1080 screen sets all four values, while Left -1
            // with the same size sets only the size.
            var loc = new Point(Left, Top);
            var size = StoredSize;
            bool sizeValid = IsSizeValid(size);

            if(IsLocationValid(loc, size) && sizeValid != false) {
                window.Width = Width;
                window.Height = Height;
                window.Left = Left;
                window.Top = Top;
            } else if(sizeValid) {
                window.Width = Width;
                window.Height = Height;
            }
            // The state is applied even when the stored geometry was rejected, so a saved
            // Maximized still takes effect.
            window.WindowState = WindowState;
        }
        public void LoadWindowSize(Window window) {
            if(window == null) {
                throw new ArgumentNullException("window");
            }
            var size = StoredSize;
            if(IsSizeValid(size)) {
                window.Width = Width;
                window.Height = Height;
            }
        }
        /// <summary>
        /// A TaskDialog exposes only WindowWidth and WindowHeight, so it gets the size check and no
        /// position.
        /// </summary>
        public void LoadWindowSize(TaskDialog dialog) {
            if (dialog == null) {
                throw new ArgumentNullException("dialog");
            }
            var size = StoredSize;
            if (IsSizeValid(size)) {
                dialog.WindowWidth = Width;
                dialog.WindowHeight = Height;
            }
        }
        public void SaveWindowState(Window window) {
            if(window == null) {
                throw new ArgumentNullException("window");
            }
            Left = window.Left;
            Top = window.Top;
            Width = window.Width;
            Height = window.Height;
            WindowState = window.WindowState;
        }
        public void SaveWindowSize(Window window) {
            if (window == null) {
                throw new ArgumentNullException("window");
            }
            Width = window.Width;
            Height = window.Height;
        }
        public void SaveWindowSize(TaskDialog dialog) {
            if (dialog == null) {
                throw new ArgumentNullException("dialog");
            }
            Width = dialog.WindowWidth;
            Height = dialog.WindowHeight;
        }
        /// <summary>
        /// Negative coordinates fail, which rejects the -1 defaults. The whole window must also fit
        /// on the primary screen: Left 1500 plus Width 600 is 2100, which exceeds 1920, so this
        /// returns false. A window saved on a monitor to the right of the primary screen fails the
        /// same way.
        /// </summary>
        private static bool IsLocationValid(Point loc, Size size) {
            if(loc.X < 0 || loc.Y < 0) {
                return false;
            }
            if(loc.X + size.Width > SystemParameters.PrimaryScreenWidth) {
                return false;
            }
            if(loc.Y + size.Height > SystemParameters.PrimaryScreenHeight) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sizes larger than the primary screen are rejected; for example, 2000x900 on a 1920x1080
        /// screen returns false.
        /// </summary>
        private static bool IsSizeValid(Size size) {
            if(size.IsEmpty || size.Width < 0 || size.Height < 0) {
                return false;
            }
            return size.Height <= SystemParameters.PrimaryScreenHeight && size.Width <= SystemParameters.PrimaryScreenWidth;
        }
    }
}
