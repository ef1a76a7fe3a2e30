using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using MjLib;

namespace MjWpfControls
{
    /// <summary>
    /// The project's grid: a GridControl set up by one call to SetMjStyle, which also keeps the
    /// column widths in the grid config.
    /// </summary>
    public class MjDataGrid : GridControl
    {
        public enum MjDataGridStyle
        {
            Normal,     // every column can be edited
            ReadOnly    // only columns set AllowEditing="True" can be edited
        }

        public enum CustomSummaryType
        {
            None        // no summary row
        }

        private IConfigManager m_cfg = null;
        private bool m_bEnterKeyPressed = false;

        public bool IsEnterKeyPressed // true while Enter is down in the grid
        {
            get { return m_bEnterKeyPressed; }
        }

        #region Style, layout

        // Applies the style and restores the column widths kept in _cfg. _window (the grid's
        // window) is not needed by this version.
        public void SetMjStyle(IConfigManager _cfg, Window _window, MjDataGridStyle _style, CustomSummaryType _summaryType, bool useFilter = false)
        {
            m_cfg = _cfg;

            this.View.AllowEditing = (_style != MjDataGridStyle.ReadOnly);
            this.View.ShowAutoFilterRow = useFilter;

            if (m_cfg == null) { return; }
            foreach (GridColumn col in this.Columns)
            {
                double dWidth;
                string sWidth = m_cfg.GetValue(this.GetWidthKey(col), string.Empty);
                if (double.TryParse(sWidth, NumberStyles.Float, CultureInfo.InvariantCulture, out dWidth) && (dWidth > 0))
                {
                    col.Width = new DataGridLength(dWidth);
                }
            }
        }

        // Keeps the column widths in the config given to SetMjStyle.
        public void MjSaveLayout()
        {
            if (m_cfg == null) { return; }

            foreach (GridColumn col in this.Columns)
            {
                if (col.ActualWidth > 0)
                {
                    m_cfg.SetValue(this.GetWidthKey(col), col.ActualWidth.ToString(CultureInfo.InvariantCulture));
                }
            }
        }

        private string GetWidthKey(GridColumn _column)
        {
            return this.Name + "." + _column.FieldName + ".Width";
        }

        #endregion

        #region Enter key

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) { m_bEnterKeyPressed = true; }
            base.OnPreviewKeyDown(e);
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            if (e.Key == Key.Enter) { m_bEnterKeyPressed = false; }
            base.OnPreviewKeyUp(e);
        }

        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            // A key released outside the grid is never seen here.
            if (!this.IsKeyboardFocusWithin) { m_bEnterKeyPressed = false; }
            base.OnIsKeyboardFocusWithinChanged(e);
        }

        #endregion
    }
}
