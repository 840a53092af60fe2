using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Media;

using BLToolkit.Data.Linq;
using Fb2Library.Config;
using Fb2Library.Entities;
using Fb2Library.Providers;

namespace Fb2Library.ObjectModel
{
    [DebuggerDisplay("Id = {GenreLabelId}, Name = {LabelName}")]
    [SuppressMessage("Microsoft.StyleCop.CSharp.DocumentationRules", "SA1600:ElementsMustBeDocumented")]
    public sealed class GenreLabelInfo
    {
        /// <summary>
        /// Setters are private and the class shows no code that sets them, so each property keeps
        /// its default: 0, null and the default Color.
        /// </summary>
        public int GenreLabelId { get; private set; }

        public string LabelName { get; private set; }

        public Color Color { get; private set; }
    }
}
