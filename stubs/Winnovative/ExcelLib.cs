// Stand-in for Winnovative.ExcelLib, the commercial Excel library that BeaconList.WriteToFile exports the
// device list with. It is not served; this one has only the members that file calls and hands on to NPOI,
// writing an .xls workbook (HSSF). Rows and columns count from 1, as in ExcelLib.
using System.Drawing;
using System.IO;
using System.Linq;
using NPOI.HPSF;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.SS.Util;

namespace Winnovative.ExcelLib
{
    public enum ExcelWorkbookFormat { Xls }
    public enum ExcelPagePaperSize { A4Paper = 9 }
    public enum ExcelPageOrientation { Portrait, Landscape }
    public enum ExcelCellFillType { NoFill, SolidFill }
    public enum ExcelCellBorderIndex { BottomBorder, TopBorder, LeftBorder, RightBorder }
    public enum ExcelCellLineStyle { NoLine = (int)BorderStyle.None, Thin = (int)BorderStyle.Thin }

    public class ExcelWorkbook
    {
        internal readonly HSSFWorkbook Book = new HSSFWorkbook();

        public ExcelWorkbook(ExcelWorkbookFormat format)
        {
            Book.CreateInformationProperties();
            Worksheets = new ExcelWorksheetCollection(this);
            Styles = new ExcelCellStyleCollection(this);
        }

        /// <summary>NPOI needs no licence; the key is kept and not used.</summary>
        public string LicenseKey { get; set; }
        public ExcelDocumentProperties DocumentProperties => new ExcelDocumentProperties(Book.SummaryInformation);
        public ExcelWorksheetCollection Worksheets { get; }
        public ExcelCellStyleCollection Styles { get; }

        public void Save(string fileName)
        {
            using (var file = new FileStream(fileName, FileMode.Create, FileAccess.Write))
                Book.Write(file);
        }

        public void Close()
        {
            Book.Close();
        }

        internal short ColorIndex(Color color)
        {
            return Book.GetCustomPalette().FindSimilarColor(color.R, color.G, color.B).Indexed;
        }
    }

    public class ExcelDocumentProperties
    {
        private readonly SummaryInformation info;

        internal ExcelDocumentProperties(SummaryInformation info)
        {
            this.info = info;
        }

        public string Subject { get => info.Subject; set => info.Subject = value; }
        public string Comments { get => info.Comments; set => info.Comments = value; }
    }

    /// <summary>A new workbook holds one worksheet, as in ExcelLib.</summary>
    public class ExcelWorksheetCollection
    {
        private readonly ExcelWorkbook workbook;

        internal ExcelWorksheetCollection(ExcelWorkbook workbook)
        {
            this.workbook = workbook;
            workbook.Book.CreateSheet("Sheet1");
        }

        public ExcelWorksheet this[int index] => new ExcelWorksheet(workbook, index);
    }

    public class ExcelWorksheet
    {
        private readonly ExcelWorkbook workbook;
        private readonly int index;
        internal readonly ISheet Sheet;

        internal ExcelWorksheet(ExcelWorkbook workbook, int index)
        {
            this.workbook = workbook;
            this.index = index;
            Sheet = workbook.Book.GetSheetAt(index);
            PageSetup = new ExcelPageSetup(Sheet);
        }

        public string Name { get => Sheet.SheetName; set => workbook.Book.SetSheetName(index, value); }
        public ExcelPageSetup PageSetup { get; }

        public ExcelRange this[int row, int column] => this[row, column, row, column];
        public ExcelRange this[int firstRow, int firstColumn, int lastRow, int lastColumn] =>
            new ExcelRange(workbook, Sheet, new CellRangeAddress(firstRow - 1, lastRow - 1, firstColumn - 1, lastColumn - 1));
        /// <summary>An A1 reference: one cell ("A1") or a range ("A1:C4").</summary>
        public ExcelRange this[string name] => new ExcelRange(workbook, Sheet, CellRangeAddress.ValueOf(name));
    }

    public class ExcelPageSetup
    {
        private readonly ISheet sheet;

        internal ExcelPageSetup(ISheet sheet)
        {
            this.sheet = sheet;
        }

        public ExcelPagePaperSize PaperSize { get => (ExcelPagePaperSize)sheet.PrintSetup.PaperSize; set => sheet.PrintSetup.PaperSize = (short)value; }
        public ExcelPageOrientation Orientation
        {
            get => sheet.PrintSetup.Landscape ? ExcelPageOrientation.Landscape : ExcelPageOrientation.Portrait;
            set => sheet.PrintSetup.Landscape = value == ExcelPageOrientation.Landscape;
        }
        /// <summary>Margins in inches.</summary>
        public double LeftMargin { get => sheet.GetMargin(MarginType.LeftMargin); set => sheet.SetMargin(MarginType.LeftMargin, value); }
        public double RightMargin { get => sheet.GetMargin(MarginType.RightMargin); set => sheet.SetMargin(MarginType.RightMargin, value); }
        public double TopMargin { get => sheet.GetMargin(MarginType.TopMargin); set => sheet.SetMargin(MarginType.TopMargin, value); }
        public double BottomMargin { get => sheet.GetMargin(MarginType.BottomMargin); set => sheet.SetMargin(MarginType.BottomMargin, value); }
        public string LeftFooterFormat { get => sheet.Footer.Left; set => sheet.Footer.Left = value; }
        public string CenterFooterFormat { get => sheet.Footer.Center; set => sheet.Footer.Center = value; }
        public string RightFooterFormat { get => sheet.Footer.Right; set => sheet.Footer.Right = value; }
    }

    public class ExcelRange
    {
        private readonly ExcelWorkbook workbook;
        private readonly ISheet sheet;
        private readonly CellRangeAddress address;
        private ExcelCellStyle ownStyle;

        internal ExcelRange(ExcelWorkbook workbook, ISheet sheet, CellRangeAddress address)
        {
            this.workbook = workbook;
            this.sheet = sheet;
            this.address = address;
        }

        private ICell[] Cells()
        {
            return Enumerable.Range(address.FirstRow, address.LastRow - address.FirstRow + 1)
                .Select(r => sheet.GetRow(r) ?? sheet.CreateRow(r))
                .SelectMany(row => Enumerable.Range(address.FirstColumn, address.LastColumn - address.FirstColumn + 1)
                    .Select(c => row.GetCell(c) ?? row.CreateCell(c)))
                .ToArray();
        }

        public string Text
        {
            get => Cells()[0].ToString();
            set { foreach (ICell cell in Cells()) cell.SetCellValue(value); }
        }

        /// <summary>
        /// Setting gives the range a workbook style (later changes to that style show in every range
        /// that has it); reading gives the range a style of its own, copied from its first cell.
        /// </summary>
        public ExcelCellStyle Style
        {
            get
            {
                if (ownStyle == null)
                {
                    ownStyle = new ExcelCellStyle(workbook, Cells()[0].CellStyle);
                    Style = ownStyle;
                }
                return ownStyle;
            }
            set { foreach (ICell cell in Cells()) cell.CellStyle = value.CellStyle; }
        }

        public double RowHeightInPoints
        {
            get => (sheet.GetRow(address.FirstRow) ?? sheet.CreateRow(address.FirstRow)).HeightInPoints;
            set { foreach (IRow row in Cells().Select(c => c.Row).Distinct()) row.HeightInPoints = (float)value; }
        }

        /// <summary>Each row of the range gets the height of its largest font.</summary>
        public void AutofitRows()
        {
            foreach (var row in Cells().GroupBy(c => c.Row))
                row.Key.HeightInPoints = (float)(row.Max(c => c.CellStyle.GetFont(workbook.Book).FontHeightInPoints) * 1.3);
        }

        public void AutofitColumns()
        {
            for (int column = address.FirstColumn; column <= address.LastColumn; column++)
                sheet.AutoSizeColumn(column);
        }
    }

    public class ExcelCellStyleCollection
    {
        private readonly ExcelWorkbook workbook;

        internal ExcelCellStyleCollection(ExcelWorkbook workbook)
        {
            this.workbook = workbook;
        }

        /// <summary>The name is not kept: the styles of an .xls written here are unnamed cell styles.</summary>
        public ExcelCellStyle AddStyle(string name)
        {
            return new ExcelCellStyle(workbook, null);
        }
    }

    /// <summary>
    /// A cell style of the workbook with a font of its own, copied from a cell's style (from) or new.
    /// </summary>
    public class ExcelCellStyle
    {
        internal readonly ICellStyle CellStyle;

        internal ExcelCellStyle(ExcelWorkbook workbook, ICellStyle from)
        {
            CellStyle = workbook.Book.CreateCellStyle();
            if (from != null)
                CellStyle.CloneStyleFrom(from);
            IFont fromFont = (from ?? CellStyle).GetFont(workbook.Book);
            IFont font = workbook.Book.CreateFont();
            font.FontName = fromFont.FontName;
            font.FontHeightInPoints = fromFont.FontHeightInPoints;
            font.IsBold = fromFont.IsBold;
            font.IsItalic = fromFont.IsItalic;
            font.Color = fromFont.Color;
            CellStyle.SetFont(font);
            Fill = new ExcelCellFill(workbook, CellStyle);
            Font = new ExcelCellFont(workbook, font);
            Borders = new ExcelCellBorders(CellStyle);
        }

        public ExcelCellFill Fill { get; }
        public ExcelCellFont Font { get; }
        public ExcelCellBorders Borders { get; }
    }

    public class ExcelCellFill
    {
        private readonly ICellStyle style;

        internal ExcelCellFill(ExcelWorkbook workbook, ICellStyle style)
        {
            this.style = style;
            SolidFillOptions = new ExcelSolidFillOptions(workbook, style);
        }

        public ExcelCellFillType FillType
        {
            get => style.FillPattern == FillPattern.SolidForeground ? ExcelCellFillType.SolidFill : ExcelCellFillType.NoFill;
            set => style.FillPattern = value == ExcelCellFillType.SolidFill ? FillPattern.SolidForeground : FillPattern.NoFill;
        }
        public ExcelSolidFillOptions SolidFillOptions { get; }
    }

    public class ExcelSolidFillOptions
    {
        private readonly ExcelWorkbook workbook;
        private readonly ICellStyle style;
        private Color backColor = Color.White;

        internal ExcelSolidFillOptions(ExcelWorkbook workbook, ICellStyle style)
        {
            this.workbook = workbook;
            this.style = style;
        }

        /// <summary>The nearest colour of the .xls palette.</summary>
        public Color BackColor
        {
            get => backColor;
            set { backColor = value; style.FillForegroundColor = workbook.ColorIndex(value); }
        }
    }

    public class ExcelCellFont
    {
        private readonly ExcelWorkbook workbook;
        private readonly IFont font;
        private Color color = Color.Black;

        internal ExcelCellFont(ExcelWorkbook workbook, IFont font)
        {
            this.workbook = workbook;
            this.font = font;
        }

        public Color Color { get => color; set { color = value; font.Color = workbook.ColorIndex(value); } }
        public double Size { get => font.FontHeightInPoints; set => font.FontHeightInPoints = value; }
        public bool Bold { get => font.IsBold; set => font.IsBold = value; }
        public bool Italic { get => font.IsItalic; set => font.IsItalic = value; }
    }

    public class ExcelCellBorders
    {
        private readonly ICellStyle style;

        internal ExcelCellBorders(ICellStyle style)
        {
            this.style = style;
        }

        public ExcelCellBorder this[ExcelCellBorderIndex index] => new ExcelCellBorder(style, index);
    }

    public class ExcelCellBorder
    {
        private readonly ICellStyle style;
        private readonly ExcelCellBorderIndex index;

        internal ExcelCellBorder(ICellStyle style, ExcelCellBorderIndex index)
        {
            this.style = style;
            this.index = index;
        }

        public ExcelCellLineStyle LineStyle
        {
            get
            {
                switch (index)
                {
                    case ExcelCellBorderIndex.BottomBorder: return (ExcelCellLineStyle)style.BorderBottom;
                    case ExcelCellBorderIndex.TopBorder: return (ExcelCellLineStyle)style.BorderTop;
                    case ExcelCellBorderIndex.LeftBorder: return (ExcelCellLineStyle)style.BorderLeft;
                    default: return (ExcelCellLineStyle)style.BorderRight;
                }
            }
            set
            {
                BorderStyle line = (BorderStyle)value;
                switch (index)
                {
                    case ExcelCellBorderIndex.BottomBorder: style.BorderBottom = line; break;
                    case ExcelCellBorderIndex.TopBorder: style.BorderTop = line; break;
                    case ExcelCellBorderIndex.LeftBorder: style.BorderLeft = line; break;
                    default: style.BorderRight = line; break;
                }
            }
        }
    }
}
