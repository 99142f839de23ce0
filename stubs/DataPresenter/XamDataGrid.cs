// Stands in for Infragistics' DataPresenter (XamDataGrid and its field layout classes), a paid
// control library no registry serves. Only the members the client uses; the grid shows the rows
// of its DataSource, one column per field, each row being a DataRecord over its item.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/DataPresenter", "Infragistics.Windows.DataPresenter")]

namespace Infragistics.Windows.DataPresenter
{
	public class XamDataGrid : DataGrid
	{
		private IEnumerable dataSource;
		private FieldLayoutSettings fieldLayoutSettings;

		public XamDataGrid()
		{
			AutoGenerateColumns = false;
			IsReadOnly = true;
			FieldLayoutSettings = new FieldLayoutSettings();
		}

		public ObservableCollection<FieldLayout> FieldLayouts { get; } = new ObservableCollection<FieldLayout>();

		public FieldLayoutSettings FieldLayoutSettings
		{
			get { return fieldLayoutSettings; }
			set
			{
				if (fieldLayoutSettings != null)
					fieldLayoutSettings.Changed -= ApplySettings;
				fieldLayoutSettings = value ?? new FieldLayoutSettings();
				fieldLayoutSettings.Changed += ApplySettings;
				ApplySettings();
			}
		}

		public IEnumerable DataSource
		{
			get { return dataSource; }
			set
			{
				if (dataSource is INotifyCollectionChanged oldSource)
					oldSource.CollectionChanged -= DataSource_CollectionChanged;
				dataSource = value;
				if (dataSource is INotifyCollectionChanged newSource)
					newSource.CollectionChanged += DataSource_CollectionChanged;
				LoadRecords();
			}
		}

		private void DataSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			LoadRecords();
		}

		private void ApplySettings()
		{
			CanUserAddRows = fieldLayoutSettings.AllowAddNew;
			CanUserDeleteRows = fieldLayoutSettings.AllowDelete;
		}

		// Each item of the DataSource becomes a DataRecord row; the columns are the declared fields,
		// then, when AutoGenerateFields is on, the item's other public properties.
		private void LoadRecords()
		{
			List<DataRecord> records = dataSource == null ? new List<DataRecord>() : dataSource.Cast<object>().Select(item => new DataRecord(item)).ToList();
			List<Field> fields = FieldLayouts.SelectMany(layout => layout.Fields).ToList();
			if (fieldLayoutSettings.AutoGenerateFields && records.Count > 0)
			{
				foreach (PropertyInfo property in records[0].DataItem.GetType().GetProperties())
				{
					if (!fields.Any(field => field.Name == property.Name))
						fields.Add(new Field { Name = property.Name });
				}
			}
			// The columns are made again only when the fields change, not for every new row.
			if (Columns.Count != fields.Count)
			{
				Columns.Clear();
				foreach (Field field in fields)
					Columns.Add(CreateColumn(field));
			}
			ItemsSource = records;
		}

		private static DataGridColumn CreateColumn(Field field)
		{
			Style style = field.Settings == null ? null : field.Settings.CellValuePresenterStyle;
			if (style == null && !(field is UnboundField))
				return new DataGridTextColumn { Header = field.Name, Binding = new Binding("DataItem." + field.Name) };
			FrameworkElementFactory presenter = new FrameworkElementFactory(typeof(CellValuePresenter));
			if (style != null)
				presenter.SetValue(FrameworkElement.StyleProperty, style);
			return new DataGridTemplateColumn { Header = field.Name, CellTemplate = new DataTemplate { VisualTree = presenter } };
		}
	}

	public class FieldLayoutSettings
	{
		private bool allowAddNew;
		private bool allowDelete;

		internal event System.Action Changed;

		public bool AutoGenerateFields { get; set; }

		public bool AllowAddNew
		{
			get { return allowAddNew; }
			set { allowAddNew = value; Changed?.Invoke(); }
		}

		public bool AllowDelete
		{
			get { return allowDelete; }
			set { allowDelete = value; Changed?.Invoke(); }
		}
	}

	public class FieldLayout
	{
		public ObservableCollection<Field> Fields { get; } = new ObservableCollection<Field>();
	}

	public class Field
	{
		public string Name { get; set; }

		public FieldSettings Settings { get; set; }
	}

	public class UnboundField : Field
	{
	}

	public class FieldSettings
	{
		public Style CellValuePresenterStyle { get; set; }
	}

	// A cell's content; its DataContext is the row's DataRecord.
	public class CellValuePresenter : ContentControl
	{
	}

	// One row of the grid: the DataSource item it shows.
	public class DataRecord
	{
		public DataRecord(object dataItem)
		{
			DataItem = dataItem;
		}

		public object DataItem { get; private set; }
	}
}
