// Stand-in for the CodeReason.Reports library, written from its one caller (FenleRex's
// ReportViewer): only the members it uses. Not the original library.
//
// Template convention (XamlData is a FlowDocument in XAML):
// - A Table whose Tag names a data table (e.g. Tag="AccountList") is filled with that table:
//   its row groups in the template (the header) stay, and one TableRowGroup is added with one
//   TableRow per DataRow. The cells follow the Table's TableColumns whose Tag names a data
//   column (e.g. <TableColumn Tag="AccountName" />); when no TableColumn has a Tag, every data
//   column is used in order.
// - A Run whose Tag names a ReportDocumentValues key (e.g. <Run Tag="PrintDate" />) gets that
//   value as its text.
// The filled document is paginated (Letter size unless the template sets PageWidth/PageHeight)
// and written with WPF's XPS writer into an in-memory XPS package.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Xps.Packaging;

namespace CodeReason.Reports
{
    /// <summary>The data a report is filled with: tables by TableName and single values by key.</summary>
    public class ReportData
    {
        public ReportData()
        {
            DataTables = new List<DataTable>();
            ReportDocumentValues = new Dictionary<string, object>();
        }

        public List<DataTable> DataTables { get; private set; }

        public Dictionary<string, object> ReportDocumentValues { get; private set; }
    }

    /// <summary>A report template (a FlowDocument in XAML) that is filled and written as XPS.</summary>
    public class ReportDocument
    {
        public string XamlData { get; set; }

        public XpsDocument CreateXpsDocument(ReportData data)
        {
            if (string.IsNullOrWhiteSpace(XamlData))
            {
                throw new InvalidOperationException("The report has no template (XamlData is empty).");
            }

            var document = XamlReader.Parse(XamlData) as FlowDocument;
            if (document == null)
            {
                throw new InvalidOperationException("The report template is not a FlowDocument.");
            }

            Fill(document, data);

            var pageSize = new Size(double.IsNaN(document.PageWidth) ? 816 : document.PageWidth, double.IsNaN(document.PageHeight) ? 1056 : document.PageHeight);
            document.PageWidth = pageSize.Width;
            document.PageHeight = pageSize.Height;
            if (double.IsNaN(document.ColumnWidth))
            {
                document.ColumnWidth = pageSize.Width;
            }

            var paginator = ((IDocumentPaginatorSource)document).DocumentPaginator;
            paginator.PageSize = pageSize;

            var packageUri = new Uri("pack://report" + Guid.NewGuid().ToString("N") + ".xps");
            var package = Package.Open(new MemoryStream(), FileMode.Create, FileAccess.ReadWrite);
            PackageStore.AddPackage(packageUri, package);
            var xps = new XpsDocument(package, CompressionOption.Normal, packageUri.AbsoluteUri);
            XpsDocument.CreateXpsDocumentWriter(xps).Write(paginator);
            return xps;
        }

        private static void Fill(FlowDocument document, ReportData data)
        {
            var elements = new List<object>();
            Collect(document, elements);

            foreach (var run in elements.OfType<Run>())
            {
                object value;
                var key = run.Tag as string;
                if (key != null && data.ReportDocumentValues.TryGetValue(key, out value))
                {
                    run.Text = Convert.ToString(value);
                }
            }

            foreach (var table in elements.OfType<Table>())
            {
                var name = table.Tag as string;
                var dataTable = name == null ? null : data.DataTables.FirstOrDefault(t => t.TableName == name);
                if (dataTable != null)
                {
                    FillTable(table, dataTable);
                }
            }
        }

        private static void FillTable(Table table, DataTable dataTable)
        {
            var columns = table.Columns.Select(c => c.Tag as string).Where(n => n != null).ToList();
            if (columns.Count == 0)
            {
                columns = dataTable.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
            }

            var group = new TableRowGroup();
            foreach (DataRow dataRow in dataTable.Rows)
            {
                var row = new TableRow();
                foreach (var column in columns)
                {
                    var value = dataTable.Columns.Contains(column) ? Convert.ToString(dataRow[column]) : string.Empty;
                    row.Cells.Add(new TableCell(new Paragraph(new Run(value))));
                }

                group.Rows.Add(row);
            }

            table.RowGroups.Add(group);
        }

        private static void Collect(DependencyObject parent, List<object> elements)
        {
            foreach (var child in LogicalTreeHelper.GetChildren(parent))
            {
                elements.Add(child);
                var element = child as DependencyObject;
                if (element != null)
                {
                    Collect(element, elements);
                }
            }
        }
    }
}
