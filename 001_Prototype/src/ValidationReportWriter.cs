using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.IO;
using System.Xml.Xsl;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Lib;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

/// <summary>
/// This is a dedicated output format class 
/// </summary>
public sealed class ValidationReportWriter
{
    private StepRecord stepRecord = null;
    private bool filterNonFatal = false;
    private bool filterErrors = false;

    /// <summary>
    /// Construct a new output format model
    /// </summary>
    /// <param name="record">StepRecord object to use for output</param>
    /// <param name="filterNonFatal">remove validation results that are not fatal</param>
    /// <param name="filterErrors">remove validation results flagged as errors</param>
    public ValidationReportWriter(StepRecord record, bool filterNonFatal, bool filterErrors)
    {
        stepRecord = record;
        this.filterNonFatal = filterNonFatal;
        this.filterErrors = filterErrors;
    }

    #region Cell helper methods

    /// <summary>
    ///  Append a cell element to be a child of row with a data type of string
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendTextCell(string cellReference, string val, Row row)
    {
        Cell cell = new Cell()
        {
            CellReference = cellReference,
            DataType = CellValues.String
        };
        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        cell.Append(cellValue);
        row.Append(cell);
    }

    /// <summary>
    /// Append a cell element to be a child of row with a data type of string and having a bold style
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendBoldCell(string cellReference, string val, Row row)
    {
        Cell cell = new Cell()
        {
            CellReference = cellReference,
            DataType = CellValues.String
        };

        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        // Style 1 is the bold entry in the CellFormats list built by CreateStylesheet, so these
        // indices depend on that list's order.
        cell.StyleIndex = 1;
        cell.Append(cellValue);
        row.Append(cell);
    }
    
    /// <summary>
    /// Append a cell element to be a child of row with a data type of string and having a shaded style
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendShadedCell(string cellReference, string val, Row row)
    {
        Cell cell = new Cell()
        {
            CellReference = cellReference,
            DataType = CellValues.String
        };

        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        // Style 4 points to fill 2, the solid gray highlight.
        cell.StyleIndex = 4;
        cell.Append(cellValue);
        row.Append(cell);
    }

    /// <summary>
    /// Append a cell element to be a child of row with a data type of string and having a patterned fill style
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendPatternedCell(string cellReference, string val, Row row)
    {
        Cell cell = new Cell()
        {
            CellReference = cellReference,
            DataType = CellValues.String
        };

        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        // Style 5 points to fill 1, the Gray125 pattern.
        cell.StyleIndex = 5;
        cell.Append(cellValue);
        row.Append(cell);
    }

    /// <summary>
    /// Append a cell element to be a child of row with a data type of string and having a gray font style
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendGrayCell(string cellReference, string val, Row row)
    {
        Cell cell = new Cell()
        {
            CellReference = cellReference,
            DataType = CellValues.String
        };

        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        // Style 2 points to font 2, the gray font.
        cell.StyleIndex = 2;
        cell.Append(cellValue);
        row.Append(cell);
    }

    /// <summary>
    ///  Append a cell element to be a child of row having no style
    /// </summary>
    /// <param name="cellReference">Cell reference code</param>
    /// <param name="val">value to be appened as a child of row</param>
    /// <param name="row">Row object</param>
    private void AppendUntypedCell(string cellReference, string val, Row row)
    {
        // No DataType is set, so spreadsheet readers treat the value as a number by default rather
        // than as text.
        Cell cell = new Cell()
        {
            CellReference = cellReference
        };
        CellValue cellValue = new CellValue();
        cellValue.Text = val;
        cell.Append(cellValue);
        row.Append(cell);
    }

    /// <summary>
    /// Compute the cell column for a given index, up to 2 capital letters
    /// </summary>
    /// <param name="i">integer index</param>
    /// <returns>String containing the column/row info found within an excel document</returns>
    private string GetColumnName(int i)
    {
        if (i < 26)
        {
            // Indices 0 to 25 map to a single letter, so 0 gives "A" and 25 gives "Z".
            char letter = (char)('A' + i);
            return letter.ToString();
        }
        else
        {
            // Two letters cover indices 26 to 701. For example, 26 gives "AA" and 27 gives "AB"
            // (first 27/26-1=0, second 27%26=1). At 702 and above the first character runs past
            // 'Z'.
            char first = (char)('A' + ((i / 26) - 1));
            char second = (char)('A' + (i % 26));
            return string.Format("{0}{1}", first, second);
        }
    }

    #endregion

    /// <summary>
    /// Generate an output file from the xml application (representation XSL, internal load/stage) through
    /// raw direct XSL transformation without being partitioned by the results list. 
    /// </summary>
    /// <param name="xml">xml for XSL application</param>
    /// <param name="path">xslt path</param>
    /// <param name="result">file name and path to produce</param>
    public static void TransformXmlToFile(string xml, string path, string result)
    {
        // configure settings for XSL to be generated and applied, allow DTDs
        XsltSettings xsltSettings = new XsltSettings();
        xsltSettings.EnableScript = true;
        xsltSettings.EnableDocumentFunction = true;

        XmlReaderSettings readerSettings = new XmlReaderSettings();
        // The same reader settings are used for both the stylesheet and the input XML, so both
        // parse DTDs and neither resolves external references.
        readerSettings.DtdProcessing = DtdProcessing.Parse;
        readerSettings.XmlResolver = null;

        // Load the XslCompiledTransform.
        XslCompiledTransform transform = new XslCompiledTransform();
        using (XmlReader stylesheetReader = XmlReader.Create(path, readerSettings))
        {
            // Load the stylesheet.
            transform.Load(stylesheetReader, xsltSettings, null);
        }

        // Apply the stylesheet and save the result to the output file.
        StringWriter output = new StringWriter();
        using (XmlReader inputReader = XmlReader.Create(new StringReader(xml), readerSettings))
        {
            // The whole transform result is buffered in memory and only written to the file once
            // the transform has finished.
            transform.Transform(inputReader, null, output);
        }

        FileSystemOptions.SaveFileContents(result, output.ToString());
    }

    /// <summary>
    /// Generate a simple XML output to a user-required destination
    /// </summary>
    /// <param name="result">Out file name and path to produce</param>
    /// <param name="document">Document holding the validation results</param>
    public void FilterAndTransform(string result, XmlDocument document)
    {
        string xslPath = ConfigUtil.GetValidationResultsXSL();
        bool filter = filterNonFatal || filterErrors;
        if (filter)
        {
            // handle validation results per configuration request
            XmlNodeList messages = document.SelectNodes(SchemaConstantAccess.ValidationMessageXPath);
            // Matches are gathered first and removed afterwards, so the node list is not changed
            // while it is being walked.
            List<XmlNode> removals = new List<XmlNode>();
            // collect messages to remove
            for (int i = 0; i < messages.Count; i++)
            {
                XmlNode message = messages[i];

                string validationResult = XMLQuery.GetAttribute(message, SchemaConstantAccess.ValidationResultAttr);
                if (filterNonFatal)
                {
                    // The comparison lowercases only the attribute value, so the option constant
                    // has to be lowercase for anything to match.
                    if (!validationResult.ToLower().Contains(SchemaConstantAccess.FatalValidationResultOption))
                    {
                        removals.Add(message);
                        // The continue keeps a message from being added twice when both filters
                        // apply. A node that was already detached has no parent, so removing it a
                        // second time would fail.
                        continue;
                    }
                }
                if (filterErrors)
                {
                    string color = XMLQuery.GetAttribute(message, SchemaConstantAccess.ValidationColorAttr);
                    if (color.Contains(SchemaConstantAccess.ValidationResultErrorOption))
                    {
                        removals.Add(message);
                    }
                }
            }
            // remove eligible elements as configured
            for (int i = 0; i < removals.Count; i++)
            {
                XmlNode removal = removals[i];
                // Each node is removed from its own parent, so the XPath may select messages at
                // any depth.
                removal.ParentNode.RemoveChild(removal);
            }
        }

        // The XSL path is read up front whether or not filtering happens. The transform always
        // sees the filtered document.
        TransformXmlToFile(document.OuterXml, xslPath, result);
    }

    /// <summary>
    /// Gemerate an Excel 2007 report 
    /// </summary>
    /// <param name="result">Out file name and path to produce</param>
    /// <param name="document">Document holding the validation results</param>
    public void SaveWorkbook(string result, XmlDocument document)
    {
        using (SpreadsheetDocument spreadsheet = SpreadsheetDocument.Create(result, SpreadsheetDocumentType.Workbook))
        {
            // setup
            spreadsheet.AddWorkbookPart();
            spreadsheet.WorkbookPart.Workbook = new Workbook();
            spreadsheet.WorkbookPart.Workbook.Append(new BookViews(new WorkbookView()));

            // The styles part has to exist before any cell uses a StyleIndex, because every index
            // refers to an entry in this stylesheet.
            WorkbookStylesPart stylesPart = spreadsheet.WorkbookPart.AddNewPart<WorkbookStylesPart>("StylesPart");
            Stylesheet stylesheet = CreateStylesheet();
            stylesPart.Stylesheet = stylesheet;

            // Sheet ids start at 1. Each Add*Sheet call takes the current value and increments it,
            // so the three sheets get ids 1, 2 and 3 in call order.
            uint sheetIndex = 1;
            // summary of the run
            AddSummarySheet(spreadsheet, ref sheetIndex, "Tokens", document);
            // validation messages as a table
            AddResultsSheet(spreadsheet, ref sheetIndex, "Element Correspondencies", document);
            // token pages with their candidates as a table
            AddTokensSheet(spreadsheet, ref sheetIndex, "Page Correspondencies", document);
            // The workbook is saved while the package is still open. Disposing the package at the
            // end of the using block writes the file.
            spreadsheet.WorkbookPart.Workbook.Save();
        }
    }

    /// <summary>
    /// Write speadsheet table from sample information
    /// </summary>
    /// <param name="col"></param>
    /// <param name="checkInfo"></param>
    /// <param name="worksheetPart"></param>
    private void WriteResultsTable(XmlNodeList col, List<string[]> checkInfo, WorksheetPart worksheetPart)
    {
        // object model
        Worksheet worksheet = worksheetPart.Worksheet;
        SheetData sheetData = worksheet.GetFirstChild<SheetData>();

        string value = string.Empty;
        // One spreadsheet column per checkInfo entry, in list order. Each entry holds the
        // attribute name at [0] and the header caption at [1].
        int columnCount = checkInfo.Count;
        string[] columns = new string[columnCount];
        for (int i = 0; i < columnCount; i++)
        {
            columns[i] = GetColumnName(i);
        }

        uint rowIndex = 0;

        //Label headers
        rowIndex++;
        Row headerRow = new Row() { RowIndex = rowIndex};
        sheetData.Append(headerRow);
        AppendBoldCell(columns[0] + rowIndex.ToString(), "Index", headerRow);
        // The caption row always writes columns 0 and 1, so checkInfo needs at least two entries.
        AppendTextCell(columns[1] + rowIndex.ToString(), "Level", headerRow);

        // add leveler
        rowIndex++;
        headerRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(headerRow);
        // Rows 2 and 3 are left empty as spacers. The column headers land on row 4 and the data
        // starts on row 5.
        rowIndex++;
        headerRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(headerRow);

        // table
        rowIndex++;
        Row tableRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(tableRow);
        for (int i = 0; i < columnCount; i++)
        {
            string[] info = checkInfo[i];
            AppendBoldCell(columns[i] + rowIndex.ToString(), info[1], tableRow);
        }
        
        // row data
        for (int n = 0; n < col.Count; n++)
        {
            XmlNode node = col[n];

            rowIndex++;
            Row dataRow = new Row() { RowIndex = rowIndex };
            sheetData.Append(dataRow);
            // Rows whose level attribute equals the token constant are written in gray, and every
            // other row is written as plain text.
            bool isToken = TextOption.TextEquals(XMLQuery.GetAttribute(node, SchemaConstantAccess.Level), SchemaConstantAccess.Token);

            for (int i = 0; i < columnCount; i++)
            {
                string attribute = checkInfo[i][0];

                // A missing attribute is written as whatever XMLQuery.GetAttribute returns for it.
                // The cell is still written, so every data row keeps every column.
                value = XMLQuery.GetAttribute(node, attribute);
                if (!isToken)
                {
                    AppendTextCell(columns[i] + rowIndex.ToString(), value, dataRow);
                }
                else // token
                {
                    AppendGrayCell(columns[i] + rowIndex.ToString(), value, dataRow);
                }
            }
        }
    }

    /// <summary>
    /// Write spreadsheet table of validation messages
    /// </summary>
    /// <param name="spreadsheetDocument"></param>
    /// <param name="indexID"></param>
    /// <param name="sheetName"></param>
    /// <param name="document"></param>
    private void AddResultsSheet(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, ref uint indexID, string sheetName, XmlDocument document)
    {
        // Add a new worksheet part to the workbook.
        WorksheetPart worksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorksheetPart>();
        worksheetPart.Worksheet = new Worksheet();
        SheetData sheetData = new SheetData();
        worksheetPart.Worksheet.AppendChild<SheetData>(sheetData);

        #region Extract Results
        XmlNodeList messages = document.SelectNodes(SchemaConstantAccess.ValidationMessageXPath);
        List<string[]> checkInfo = new List<string[]>();
        // The order in which these pairs are added decides the column order: line number, then
        // results, then path.
        string[] lineInfo = new string[2];
        string[] pathInfo = new string[2];
        string[] resultInfo = new string[2];
        lineInfo[0] = SchemaAttributes.SourceFileLineNo;
        lineInfo[1] = "Line No";
        pathInfo[0] = SchemaConstantAccess.ElementPath;
        pathInfo[1] = "Path";
        resultInfo[0] = SchemaConstantAccess.ValidationResultAttr;
        resultInfo[1] = "Results";
        checkInfo.Add(lineInfo);
        checkInfo.Add(resultInfo);
        checkInfo.Add(pathInfo);
        WriteResultsTable(messages, checkInfo, worksheetPart);
        worksheetPart.Worksheet.Save();
        #endregion

        // Add Sheets to the Workbook.
        if (indexID == 1)
        {
            // Only the call that sees index 1 creates the Sheets element. This call is second in
            // SaveWorkbook, so it relies on an earlier call having created the element already.
            spreadsheetDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());
        }

        // Add the worksheet to the Sheets collection.
        spreadsheetDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>().AppendChild<Sheet>(new Sheet()
        {
            Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
            SheetId = indexID,
            Name = sheetName
        });

        // The counter is advanced after the Sheet is registered, so the next sheet gets the next
        // id.
        indexID++;
    }

    /// <summary>
    /// Generate a spread sheet form from actual data
    /// </summary>
    /// <param name="spreadsheetDocument"></param>
    /// <param name="indexID"></param>
    /// <param name="sheetName"></param>
    /// <param name="document"></param>
    private void AddSummarySheet(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, ref uint indexID, string sheetName, XmlDocument document)
    {
        // Add a new worksheet part to the workbook.
        WorksheetPart worksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorksheetPart>();
        worksheetPart.Worksheet = new Worksheet();
        SheetData sheetData = new SheetData();
        worksheetPart.Worksheet.AppendChild<SheetData>(sheetData);

        // Write summary information as a collection of results
        WriteSummary(worksheetPart);
        worksheetPart.Worksheet.Save();

        // Add Sheets to the Workbook.
        if (indexID == 1)
        {
            // This is the first sheet added in SaveWorkbook, so this branch creates the single
            // Sheets element that the later sheets are appended to.
            spreadsheetDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());
        }

        // Add the worksheet to the Sheets collection.
        spreadsheetDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>().AppendChild<Sheet>(new Sheet()
        {
            Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
            SheetId = indexID,
            Name = sheetName
        });

        indexID++;
    }

    /// <summary>
    /// Write speadsheet summary from sample information
    /// </summary>
    /// <param name="worksheetPart"></param>
    private void WriteSummary(WorksheetPart worksheetPart)
    {
        // object model
        Worksheet worksheet = worksheetPart.Worksheet;
        SheetData sheetData = worksheet.GetFirstChild<SheetData>();
        uint rowIndex = 0;

        // organize sheet 
        AppendLabelValueRow(sheetData, ref rowIndex, "LISTING SUMMARY", "For XML document structured on the Prototype tool internal MCF XML representation");
        // Every call takes the next row number, so the summary occupies rows 1 to 15 with no gaps.
        // The empty label/value pairs act as spacer rows.
        AppendLabelValueRow(sheetData, ref rowIndex, "Action", stepRecord.GetDurationText());
        AppendLabelValueRow(sheetData, ref rowIndex, "Source:", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "Start Time:", stepRecord.StartTS.ToString());
        AppendLabelValueRow(sheetData, ref rowIndex, "End Time:", stepRecord.GetLocalEndTime().ToString());
        AppendLabelValueRow(sheetData, ref rowIndex, "Time taken [s]:", stepRecord.TimeTaken);
        AppendLabelValueRow(sheetData, ref rowIndex, "", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "Total tokens seen:", stepRecord.GetTotalSteps().ToString());
        AppendLabelValueRow(sheetData, ref rowIndex, "Total tokens dismissed:", stepRecord.GetCompletedSteps().ToString());
        AppendLabelValueRow(sheetData, ref rowIndex, "Text dismissal Regular Expression:", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "Element dismissal Regular Expression:", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "Fatal errors recorded:", stepRecord.GetSummary());
        AppendLabelValueRow(sheetData, ref rowIndex, "", "");
        AppendLabelValueRow(sheetData, ref rowIndex, "Status:", stepRecord.StatusText);

    }

    /// <summary>
    /// Write a key-value pair to the portion of the worksheet indicating a result
    /// </summary>
    /// <param name="col">collection to add to</param>
    /// <param name="rowIndex">index of the last written row</param>
    /// <param name="label">label for status</param>
    /// <param name="value">value for status</param>
    private void AppendLabelValueRow(SheetData col, ref uint rowIndex, string label, string value)
    {
        // The row number is advanced before use, so the first call with rowIndex 0 writes row 1.
        // Spreadsheet rows are 1-based.
        rowIndex++;
        Row row = new Row() { RowIndex = rowIndex};
        col.Append(row);

        // The label always goes in column A and the value in column B.
        AppendBoldCell(GetColumnName(0) + rowIndex.ToString(), label,  row);
        AppendTextCell(GetColumnName(1) + rowIndex.ToString(), value, row);
    }

    /// <summary>
    /// Write Tag attribute tokenizations 
    /// </summary>
    /// <param name="spreadsheetDocument"></param>
    /// <param name="indexID"></param>
    /// <param name="sheetName"></param>
    /// <param name="document"></param>
    private void AddTokensSheet(DocumentFormat.OpenXml.Packaging.SpreadsheetDocument spreadsheetDocument, ref uint indexID, string sheetName, XmlDocument document)
    {
        // Add a new worksheet part to the workbook.
        WorksheetPart worksheetPart = spreadsheetDocument.WorkbookPart.AddNewPart<WorksheetPart>();
        worksheetPart.Worksheet = new Worksheet();
        SheetData sheetData = new SheetData();
        worksheetPart.Worksheet.AppendChild<SheetData>(sheetData);

        #region Extract Results
        // Token pages use the same three attribute columns as the validation message sheet.
        XmlNodeList pages = document.SelectNodes(SchemaConstantAccess.TokenPagePath);
        List<string[]> checkInfo = new List<string[]>();
        string[] lineInfo = new string[2];
        string[] pathInfo = new string[2];
        string[] resultInfo = new string[2];

        lineInfo[0] = SchemaAttributes.SourceFileLineNo;
        lineInfo[1] = "Line No";
        pathInfo[0] = SchemaConstantAccess.ElementPath;
        pathInfo[1] = "Path";
        resultInfo[0] = SchemaConstantAccess.ValidationResultAttr;
        resultInfo[1] = "Results";

        checkInfo.Add(lineInfo);
        checkInfo.Add(resultInfo);
        checkInfo.Add(pathInfo);
        WriteTokenTable(pages, checkInfo, worksheetPart);
        worksheetPart.Worksheet.Save();
        #endregion

        // Add Sheets to the Workbook.
        if (indexID == 1)
        {
            // The Sheets element is created only when the index is 1. If this method runs first it
            // creates the element; otherwise the element must already exist.
            spreadsheetDocument.WorkbookPart.Workbook.AppendChild<Sheets>(new Sheets());
        }

        // Add the worksheet to the Sheets collection.
        spreadsheetDocument.WorkbookPart.Workbook.GetFirstChild<Sheets>().AppendChild<Sheet>(new Sheet()
        {
            Id = spreadsheetDocument.WorkbookPart.GetIdOfPart(worksheetPart),
            SheetId = indexID,
            Name = sheetName
        });

        indexID++;
    }


    /// <summary>
    /// Write speadsheet table from sample information
    /// </summary>
    /// <param name="col"></param>
    /// <param name="checkInfo"></param>
    /// <param name="worksheetPart"></param>
    private void WriteTokenTable(XmlNodeList col, List<string[]> checkInfo, WorksheetPart worksheetPart)
    {
        // object model
        Worksheet worksheet = worksheetPart.Worksheet;
        SheetData sheetData = worksheet.GetFirstChild<SheetData>();

        string value = string.Empty;
        int columnCount = checkInfo.Count;
        string[] columns = new string[columnCount];
        for (int i = 0; i < columnCount; i++)
        {
            columns[i] = GetColumnName(i);
        }

        uint rowIndex = 0;

        //Label headers
        rowIndex++;
        Row headerRow = new Row() { RowIndex = rowIndex};
        sheetData.Append(headerRow);
        AppendBoldCell(columns[0] + rowIndex.ToString(), "Index", headerRow);
        AppendTextCell(columns[1] + rowIndex.ToString(), "Level", headerRow);

        // add leveler
        rowIndex++;
        headerRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(headerRow);
        rowIndex++;
        headerRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(headerRow);

        // table
        rowIndex++;
        // The header row sits on row 4, and each page then adds one or more rows below it.
        Row tableRow = new Row() { RowIndex = rowIndex };
        sheetData.Append(tableRow);
        for (int i = 0; i < columnCount; i++)
        {
            string[] info = checkInfo[i];
            AppendBoldCell(columns[i] + rowIndex.ToString(), info[1], tableRow);
        }
        
        // row data
        for (int n = 0; n < col.Count; n++)
        {
            XmlNode node = col[n];

            rowIndex++;
            Row dataRow = new Row() { RowIndex = rowIndex };
            sheetData.Append(dataRow);

            // Each page takes one data row, one "Normalized:" caption row, and one row per child.
            // A child whose first child is a candidates node adds one "Detail:" row plus one row
            // per child of that child.
            Row normalizedRow;
            for (int i = 0; i < columnCount; i++)
            {
                string attribute = checkInfo[i][0];
                value = XMLQuery.GetAttribute(node, attribute);
                AppendTextCell(columns[i] + rowIndex.ToString(), value, dataRow);
            }

            // normalized
            rowIndex++;
            normalizedRow = new Row() { RowIndex = rowIndex };
            sheetData.Append(normalizedRow);
            // These captions use columns B and C, so checkInfo needs at least three entries here.
            AppendShadedCell(columns[1] + rowIndex.ToString(), "Normalized:", normalizedRow);
            AppendShadedCell(columns[2] + rowIndex.ToString(), "Candidates", normalizedRow);

            for (int c = 0; c < node.ChildNodes.Count; c++)
            {
                XmlNode child = node.ChildNodes[c];
                string childResult = XMLQuery.GetAttribute(child, SchemaConstantAccess.ValidationResultAttr);

                rowIndex++;
                Row childRow = new Row() { RowIndex = rowIndex };
                sheetData.Append(childRow);
                // Children are numbered from 1 in column B so the rows can be read by position.
                AppendTextCell(columns[1] + rowIndex.ToString(), (c + 1).ToString(), childRow);
                AppendTextCell(columns[2] + rowIndex.ToString(), childResult, childRow);

                if (child.ChildNodes.Count > 0)
                {
                    // Only the name of the first child is checked, but the loop below then writes
                    // every child node, including any that are not candidates.
                    if (TextOption.TextEquals(child.FirstChild.Name, SchemaConstantAccess.Candidates))
                    {
                        rowIndex++;
                        Row detailRow = new Row() { RowIndex = rowIndex };
                        sheetData.Append(detailRow);
                        AppendPatternedCell(columns[2] + rowIndex.ToString(), "Detail:", detailRow);

                        for (int d = 0; d < child.ChildNodes.Count; d++)
                        {
                            XmlNode candidate = child.ChildNodes[d];
                            string candidateResult = XMLQuery.GetAttribute(candidate, SchemaConstantAccess.ValidationResultAttr);

                            rowIndex++;
                            Row candidateRow = new Row() { RowIndex = rowIndex };
                            sheetData.Append(candidateRow);
                            AppendTextCell(columns[2] + rowIndex.ToString(), candidateResult, candidateRow);
                        }
                    }
                }
            }
        }
    }


    /// <summary>
    /// Build the stylesheet used by the report cells
    /// </summary>
    /// <returns></returns>
    private Stylesheet CreateStylesheet()
    {
        // CellFormat indices 1, 2, 4 and 5 are used by the Append*Cell helpers. Reordering or
        // inserting entries changes how the existing cells look.
        Stylesheet stylesheet = new Stylesheet(
            new Fonts(
                new Font(  // Index 0 - The default font.
                    new FontSize() { Val = 11 },
                    new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = new HexBinaryValue() { Value = "000000" } },
                    new FontName() { Val = "Calibri" }),
                new Font( // Index 1 - The bold font.
                    new Bold(),
                    new FontSize() { Val = 11 },
                    new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = new HexBinaryValue() { Value = "000000" } },
                    new FontName() { Val = "Calibri" }),
                 new Font( // Index 2 - The gray font.
                    new FontSize() { Val = 11 },
                    new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = new HexBinaryValue() { Value = "808080" } },
                    new FontName() { Val = "Calibri" }),
                  new Font( // Index 3 - The main title font.
                    new FontSize() { Val = 16 },
                    new DocumentFormat.OpenXml.Spreadsheet.Color() { Rgb = new HexBinaryValue() { Value = "000000" } },
                    new FontName() { Val = "Cambria" })
            ),
            new Fills(
                new Fill( // Index 0 - The default fill.
                    new PatternFill() { PatternType = PatternValues.None }),
                new Fill( // Index 1 - The gray125 fill.
                    new PatternFill() { PatternType = PatternValues.Gray125 }),
                  new Fill( // Index 2 - The gray highlight.
                    new PatternFill(new ForegroundColor(){ Rgb = new HexBinaryValue() { Value = "c3c6c0" } } ){ PatternType = PatternValues.Solid})
            ),
            new Borders(
                new Border(new LeftBorder(), new RightBorder(), new TopBorder(), new BottomBorder(), new DiagonalBorder()) // Index 0 - no border
                ,new Border(new LeftBorder(new DocumentFormat.OpenXml.Spreadsheet.Color(){Auto = true}){Style = BorderStyleValues.Thin}, new RightBorder(new DocumentFormat.OpenXml.Spreadsheet.Color(){Auto = true}){Style = BorderStyleValues.Thin}, new TopBorder(new DocumentFormat.OpenXml.Spreadsheet.Color(){Auto = true}){Style = BorderStyleValues.Thin}, new BottomBorder(new DocumentFormat.OpenXml.Spreadsheet.Color(){Auto = true}){Style = BorderStyleValues.Thin}, new DiagonalBorder()) // Index 1 - simple thn border
            ),
            new CellFormats(
                new CellFormat() { FontId = 0, FillId = 0, BorderId = 0 }, // Index 0 - default
                new CellFormat() { FontId = 1, FillId = 0, BorderId = 0, ApplyFont = true }, // Index 1 - bold
                new CellFormat() { FontId = 2, FillId = 0, BorderId = 0, ApplyFont = true }, // Index 2 - gray
                new CellFormat() { FontId = 3, FillId = 0, BorderId = 0, ApplyFont = true }, // index 3 - main title
                new CellFormat() { FontId = 0, FillId = 2, BorderId = 0, ApplyFill = true }, // index 4 - shaded
                new CellFormat() { FontId = 0, FillId = 1, BorderId = 0, ApplyFill = true }, // index 5 - patterned
                new CellFormat(){ FontId = 0, FillId = 0, BorderId = 0, ApplyAlignment = true,
                    Alignment = new Alignment() { Horizontal = HorizontalAlignmentValues.Center,
                    Vertical = VerticalAlignmentValues.Center}}, // index 6 - centered text
                new CellFormat() { FontId = 0, FillId = 0, BorderId = 1, ApplyBorder = true } // index 7 - thin borderes
            )
        );

    return stylesheet;
    }
}
