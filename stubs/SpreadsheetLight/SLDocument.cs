// Stand-in for SpreadsheetLight's SLDocument: only the members the product calls (DeviceImportManager).
// Cells are kept as text per worksheet; DocumentFormat.OpenXml reads and writes the .xlsx file.
namespace SpreadsheetLight
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using DocumentFormat.OpenXml;
    using DocumentFormat.OpenXml.Packaging;
    using DocumentFormat.OpenXml.Spreadsheet;

    public class SLDocument : IDisposable
    {
        private const string DefaultSheetName = "Sheet1";

        private readonly List<KeyValuePair<string, Dictionary<string, string>>> sheets = new List<KeyValuePair<string, Dictionary<string, string>>>();

        private Dictionary<string, string> selectedSheet;

        /// <summary>
        /// A new workbook holds one empty worksheet, which is selected.
        /// </summary>
        public SLDocument()
        {
            AddWorksheet(DefaultSheetName);
        }

        /// <summary>
        /// Opens a workbook; its first worksheet is selected.
        /// </summary>
        public SLDocument(string fileName)
        {
            using (var document = SpreadsheetDocument.Open(fileName, false))
            {
                var workbookPart = document.WorkbookPart;
                var sharedStrings = workbookPart.SharedStringTablePart != null
                    ? workbookPart.SharedStringTablePart.SharedStringTable.Elements<SharedStringItem>().Select(x => x.InnerText).ToList()
                    : new List<string>();
                foreach (var sheet in workbookPart.Workbook.Sheets.Elements<Sheet>())
                {
                    var cells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheet.Id);
                    foreach (var cell in worksheetPart.Worksheet.Descendants<Cell>())
                    {
                        string value;
                        if (cell.DataType != null && cell.DataType.Value == CellValues.SharedString)
                        {
                            value = sharedStrings[int.Parse(cell.CellValue.Text, CultureInfo.InvariantCulture)];
                        }
                        else if (cell.DataType != null && cell.DataType.Value == CellValues.InlineString)
                        {
                            value = cell.InlineString != null ? cell.InlineString.InnerText : string.Empty;
                        }
                        else
                        {
                            value = cell.CellValue != null ? cell.CellValue.Text : string.Empty;
                        }
                        cells[cell.CellReference.Value] = value;
                    }
                    sheets.Add(new KeyValuePair<string, Dictionary<string, string>>(sheet.Name.Value, cells));
                }
            }
            selectedSheet = sheets.Select(x => x.Value).FirstOrDefault();
        }

        public List<string> GetSheetNames()
        {
            return sheets.Select(x => x.Key).ToList();
        }

        /// <summary>
        /// Adds a worksheet and selects it; false if the name is taken.
        /// </summary>
        public bool AddWorksheet(string worksheetName)
        {
            // Only duplicate names are refused here. SpreadsheetLight's AddWorksheet also returns
            // false for a name it judges invalid, such as one with characters Excel forbids in
            // sheet names.
            if (FindSheet(worksheetName) != null)
            {
                return false;
            }
            var cells = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            sheets.Add(new KeyValuePair<string, Dictionary<string, string>>(worksheetName, cells));
            selectedSheet = cells;
            return true;
        }

        /// <summary>
        /// Deletes a worksheet unless it is the selected one or the last one.
        /// </summary>
        public bool DeleteWorksheet(string worksheetName)
        {
            var cells = FindSheet(worksheetName);
            if (cells == null || cells == selectedSheet || sheets.Count == 1)
            {
                return false;
            }
            sheets.RemoveAll(x => x.Value == cells);
            return true;
        }

        public bool SelectWorksheet(string worksheetName)
        {
            var cells = FindSheet(worksheetName);
            if (cells == null)
            {
                return false;
            }
            selectedSheet = cells;
            return true;
        }

        /// <summary>
        /// The reference is stored as given and always gives true, unlike SpreadsheetLight, which
        /// returns false for a malformed reference. A reference such as "1A" is accepted here, and
        /// SaveAs then fails when ParseReference can't read a row number from it.
        /// </summary>
        public bool SetCellValue(string cellReference, string data)
        {
            selectedSheet[cellReference] = data ?? string.Empty;
            return true;
        }

        /// <summary>
        /// The cell's text; empty for a cell that holds nothing.
        /// </summary>
        public string GetCellValueAsString(string cellReference)
        {
            string value;
            return selectedSheet.TryGetValue(cellReference, out value) ? value : string.Empty;
        }

        /// <summary>
        /// Reads a date written as text, or as an OLE automation date number.
        /// </summary>
        public DateTime GetCellValueAsDateTime(string cellReference)
        {
            var value = GetCellValueAsString(cellReference);
            DateTime dateTime;
            if (DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime))
            {
                return dateTime;
            }
            double oaDate;
            if (double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out oaDate))
            {
                return DateTime.FromOADate(oaDate);
            }
            return new DateTime(1900, 1, 1);
        }

        /// <summary>
        /// Writes every worksheet, its cells as inline strings in row and column order.
        /// </summary>
        public void SaveAs(string fileName)
        {
            using (var document = SpreadsheetDocument.Create(fileName, SpreadsheetDocumentType.Workbook))
            {
                var workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new Workbook();
                var sheetList = workbookPart.Workbook.AppendChild(new Sheets());
                uint sheetId = 1;
                foreach (var sheet in sheets)
                {
                    var worksheetPart = workbookPart.AddNewPart<WorksheetPart>();
                    var sheetData = new SheetData();
                    var rows = sheet.Value
                        .Select(x => new { Reference = x.Key.ToUpperInvariant(), Value = x.Value, Position = ParseReference(x.Key) })
                        .GroupBy(x => x.Position.Item2)
                        .OrderBy(x => x.Key);
                    foreach (var row in rows)
                    {
                        var rowElement = new Row { RowIndex = (uint)row.Key };
                        foreach (var cell in row.OrderBy(x => x.Position.Item1))
                        {
                            // Every cell is written as an inline string, so a number or date read
                            // from an opened file comes back as a text cell. SpreadsheetLight
                            // keeps the type a loaded cell had when it saves.
                            rowElement.AppendChild(new Cell
                            {
                                CellReference = cell.Reference,
                                DataType = CellValues.InlineString,
                                InlineString = new InlineString(new Text(cell.Value) { Space = SpaceProcessingModeValues.Preserve })
                            });
                        }
                        sheetData.AppendChild(rowElement);
                    }
                    worksheetPart.Worksheet = new Worksheet(sheetData);
                    sheetList.AppendChild(new Sheet { Id = workbookPart.GetIdOfPart(worksheetPart), SheetId = sheetId++, Name = sheet.Key });
                }
                // The selected worksheet opens first.
                var selectedIndex = sheets.FindIndex(x => x.Value == selectedSheet);
                workbookPart.Workbook.InsertAt(new BookViews(new WorkbookView { ActiveTab = (uint)Math.Max(selectedIndex, 0) }), 0);
                workbookPart.Workbook.Save();
            }
        }

        public void Dispose()
        {
        }

        private Dictionary<string, string> FindSheet(string worksheetName)
        {
            return sheets.Where(x => string.Equals(x.Key, worksheetName, StringComparison.OrdinalIgnoreCase)).Select(x => x.Value).FirstOrDefault();
        }

        /// <summary>
        /// "AB12" gives column 28 and row 12.
        /// </summary>
        private static System.Tuple<int, int> ParseReference(string cellReference)
        {
            var column = 0;
            var index = 0;
            for (; index < cellReference.Length && char.IsLetter(cellReference[index]); index++)
            {
                column = column * 26 + (char.ToUpperInvariant(cellReference[index]) - 'A' + 1);
            }
            return System.Tuple.Create(column, int.Parse(cellReference.Substring(index), CultureInfo.InvariantCulture));
        }
    }
}
