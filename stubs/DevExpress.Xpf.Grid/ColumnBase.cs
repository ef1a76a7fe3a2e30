// Stands in for the DevExpress WPF grid, which no package registry here serves. A Windows build
// with DevExpress installed references the real DevExpress assemblies instead.
using System;
using System.Data;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.Xpf.Grid
{
    /// <summary>
    /// A text column of the TableView. It shows the row's FieldName, or, when UnboundType is set,
    /// the value that GridControl.CustomUnboundColumnData gives for the row.
    /// </summary>
    public abstract class ColumnBase : DataGridTextColumn
    {
        public static readonly DependencyProperty AllowEditingProperty = DependencyProperty.Register(
            "AllowEditing", typeof(DefaultBoolean), typeof(ColumnBase), new PropertyMetadata(DefaultBoolean.Default));

        private string m_fieldName = string.Empty;
        private UnboundColumnType m_unboundType = UnboundColumnType.Bound;

        public string FieldName
        {
            get { return m_fieldName; }
            set
            {
                m_fieldName = value ?? string.Empty;
                this.UpdateBinding();
            }
        }

        // True or False decides for this column; Default follows TableView.AllowEditing.
        public DefaultBoolean AllowEditing
        {
            get { return (DefaultBoolean)GetValue(AllowEditingProperty); }
            set { SetValue(AllowEditingProperty, value); }
        }

        public UnboundColumnType UnboundType
        {
            get { return m_unboundType; }
            set
            {
                m_unboundType = value;
                this.UpdateBinding();
            }
        }

        internal GridControl Owner { get; set; } // the grid that supplies the unbound values

        private void UpdateBinding()
        {
            bool bBound = (m_unboundType == UnboundColumnType.Bound);
            if (bBound)
            {
                this.Binding = (m_fieldName == string.Empty) ? null : new Binding(m_fieldName);
            }
            else
            {
                // With no path the converter gets the whole row and asks the grid for the value.
                this.Binding = new Binding { Mode = BindingMode.OneWay, Converter = new UnboundValueConverter(this) };
            }

            this.CanUserSort = bBound;
        }

        private class UnboundValueConverter : IValueConverter
        {
            private readonly ColumnBase m_column;

            public UnboundValueConverter(ColumnBase _column) { m_column = _column; }

            public object Convert(object _value, Type _targetType, object _parameter, CultureInfo _culture)
            {
                DataRowView drvRow = _value as DataRowView;
                if ((drvRow == null) || (m_column.Owner == null)) { return string.Empty; }

                return System.Convert.ToString(m_column.Owner.GetUnboundValue(m_column as GridColumn, drvRow), _culture);
            }

            public object ConvertBack(object _value, Type _targetType, object _parameter, CultureInfo _culture)
            {
                return System.Windows.Data.Binding.DoNothing;
            }
        }
    }
}
