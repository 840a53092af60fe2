/*
 * A content control that, once its template is applied, looks up three named template parts and
 * exposes them: a data grid for the legend and two splitters.
 */
using System.Windows;
using System.Windows.Controls;
using Infragistics.Windows.DataPresenter;

namespace Fb2Library
{
    public sealed class ImportInfoControl : ContentControl
    {
        private XamDataGrid legendGrid;
        private GridSplitter legendSplitter;
        private ExtendedGridSplitter infoSplitter;
        
        public XamDataGrid LegendGrid
        {
            get { return legendGrid; }
        }

        /// <summary>
        /// The backing field names are crossed: infoSplitter holds PART_LegendSplitter, returned
        /// here, and legendSplitter holds PART_InfoSplitter.
        /// </summary>
        public ExtendedGridSplitter LegendSplitter
        {
            get { return infoSplitter; }
        }

        public GridSplitter InfoSplitter
        {
            get { return legendSplitter; }
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Before the template is applied these stay null, and a part of a different type makes
            // the cast throw.
            legendGrid = (XamDataGrid)GetTemplateChild("PART_LegendGrid"); //NOTRANSLATE
            infoSplitter = (ExtendedGridSplitter)GetTemplateChild("PART_LegendSplitter"); //NOTRANSLATE
            legendSplitter = (GridSplitter)GetTemplateChild("PART_InfoSplitter"); //NOTRANSLATE
        }
    }
}
