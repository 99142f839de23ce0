/*
 * Shows file statistics for one sequence folder of a submission, in a table of counts per
 * extension and a table of per-file summaries, each ending in a total row. The constructor selects
 * the sequence whose extra text matches the submission's sequence number and loads it at once
 * through the refresh handler. The handler builds a GET_STATISTICS request for the folder path and
 * sends it to the service. For a local external submission it answers the request in-process
 * through GetStatisticalData instead. Both routes yield a ResponseReader, whose XML LoadStatistics
 * turns into the two observable lists bound to the grids.
 */
using Prototype.Business.Model;
using Prototype.Business.Model.Config;
using Prototype.Business.Model.Entity;
using Prototype.Business.Model.Lib;
using Prototype.Business.Model.Transport;
using Prototype.Business.Util;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Xml;

namespace Prototype
{
    /// <summary>
    /// Interaction logic for SEQStatistics.xaml
    /// </summary>
    public sealed partial class SEQStatistics : Window
    {
        

        #region [ FIELDS ]

        private ObservableCollection<LookupItem> _seqList       = null;
        private ObservableCollection<ExtensionStat> _folderList = null;
        private ObservableCollection<ModuleSummary> _fileList   = null;

        private MdLinkedSubmission _submission                  = null;

        #endregion

        #region [ CONSTRUCTOR AND INITIALIZATION ]

        public SEQStatistics(Window parentWindow, ObservableCollection<LookupItem> seqList, MdLinkedSubmission submission)
        {
            InitializeComponent();

            Title                           = ESTRCommon.SEQ_STATISTICS + submission.AppName + " / " + submission.AppNumber;
            // Tag keeps the base title, so each refresh appends the sequence to it rather than to
            // a title that already carries an earlier suffix.
            this.Tag                        = Title;
            ResizeMode                      = ResizeMode.NoResize;
            Owner                           = parentWindow;
            _seqList                        = seqList;
            _submission                     = submission;

            WindowStartupLocation           = WindowStartupLocation.CenterOwner;

            this.SequenceCombo.ItemsSource      = seqList;
            this.SequenceCombo.DisplayMemberPath = @"Text";

            this._folderList                = new ObservableCollection<ExtensionStat>();
            this._fileList                  = new ObservableCollection<ModuleSummary>();

            this.SummaryGrid.ItemsSource    = this._folderList;
            this.FileGrid.ItemsSource       = this._fileList;

            bool listNotEmpty               = seqList.Count > 0;
            if(listNotEmpty == true)
            {
                // Selects the first entry whose extra text equals SubNumber. With no match or an
                // empty list nothing is selected, and the first load only clears the grids.
                for(int i = 0; i < seqList.Count; i++)
                {
                    string item             = seqList[i].GetExtraText();
                    bool match              = TextOption.TextEquals(item, submission.SubNumber);

                    if (match == true)
                    {
                        this.SequenceCombo.SelectedIndex    = i;
                        break;
                    }
                }
            }

            // The handler never reads its arguments, so calling it with nulls fills the window
            // before it opens.
            this.button1_Click(null, null);
        }

        #endregion

        #region [ EVENT HANDLING ]

        private void window1_Loaded(object sender, RoutedEventArgs e)
        {
            
        }
           

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Both lists are cleared before the selection check, so with no sequence selected the
            // grids end up empty.
            _folderList.Clear();
            _fileList.Clear();
            this.Cursor                     = Cursors.AppStarting;
            this.RefreshButton.IsEnabled    = false;

            LookupItem selItem              = (LookupItem)this.SequenceCombo.SelectedItem;
            if (selItem != null)
            {
                Title                       = this.Tag.ToString() + " - " + selItem.GetExtraText();
                string rootFolder           = _submission.FolderPathApplication;
                // The sequence folder is the sequence's extra text taken as a subfolder of the
                // application folder.
                string sequenceFolder       = PathOptions.Combine(rootFolder, selItem.GetExtraText());

                RequestGenerator reqGen     = new RequestGenerator(PrototypeModules.SUBMISSION, PrototypeAction.LOAD_DETAILS, OperationRequest.GET_STATISTICS);
                reqGen.AddItem(PrototypeAttribute.ATTR_PATH, sequenceFolder);
                ResponseReader response     = null;
                if (_submission.IsLocalExternalSubmission == false)
                {
                    ServiceRequestHandler trans = new ServiceRequestHandler();
                    response                    = trans.SendRequest(reqGen, true);
                }
                else
                {
                    // The local route reads the request just built back from its XML, so
                    // GetStatisticalData takes the path from the same attribute the service would.
                    RequestReader reqReader     = new RequestReader(reqGen.GetRequestXML());
                    response                    = GetStatisticalData(reqReader);
                }

                // On a failed response the grids stay empty, since they were cleared above.
                if (response.IsSuccess == true)
                {
                    string resXML = response.Response;
                    LoadStatistics(resXML);
                }
            }
            this.RefreshButton.IsEnabled    = true;
            this.Cursor = null;
        }

        public void LoadStatistics(string resXML)
        {
            // Clearing here as well lets this public method be called on its own without
            // duplicating rows.
            this._folderList.Clear();
            this._fileList.Clear();

            XmlDocument xmlDoc              = new XmlDocument();
            xmlDoc.LoadXml(resXML);

            List<XmlNode> folders           = XMLQuery.GetMultipleChildren(xmlDoc.DocumentElement, XML_NODE_NAME.STATISTICS);
            List<XmlNode> files             = XMLQuery.GetMultipleChildren(xmlDoc.DocumentElement, PrototypeXML.CTD_FILE);

            int totalFileCount              = 0;
            for (int i = 0; i < folders.Count; i++)
            {
                XmlNode node                = folders[i];
                string folderName           = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_NAME);
                // Leading dots are trimmed and the name is upper-cased, so .pdf is shown as PDF.
                folderName                  = folderName.TrimStart('.').ToUpper();

                string countStr             = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_COUNT);
                // int.Parse throws on a count that is not a whole number.
                int count                   = int.Parse(countStr);
                // The per-extension counts are summed for the total row: counts 3 and 5 give a
                // SUM_TOTAL row of 8.
                totalFileCount              += count;
                ExtensionStat dataItem      = new ExtensionStat(folderName, count);
                this._folderList.Add(dataItem);
            }

            string sumText                  = OperationRequest.STATISTICS.SUM_TOTAL;
            ExtensionStat sumInfo           = new ExtensionStat(sumText, totalFileCount);
            this._folderList.Add(sumInfo);

            for (int i = 0; i < files.Count; i++)
            {
                XmlNode node                = files[i];
                string fileName             = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_NAME);
                string fileCount            = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_COUNT);
                string timeStamp            = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_TIME_STAMP);
                string fileSize             = XMLQuery.GetAttribute(node, PrototypeAttribute.ATTR_SIZE_NUMERIC);
                // The numeric size is parsed as a double and turned into display text; the row
                // keeps only that text, not the raw number.
                string fileSizeDisplay      = FileSystemOptions.GetFileSizeDisplayText(double.Parse(fileSize));

                ModuleSummary dataItem      = new ModuleSummary(fileName, timeStamp, fileCount, fileSizeDisplay);
                this._fileList.Add(dataItem);
            }

            string sumText_file             = OperationRequest.STATISTICS.SUM_TOTAL;
            // The file table's total row is not summed here: its count, time stamp and size come
            // from attributes on the response's root element.
            string sumFileCount             = XMLQuery.GetAttribute(xmlDoc.DocumentElement, OperationRequest.STATISTICS.SUM_OF_FILE);
            string timeStamps               = XMLQuery.GetAttribute(xmlDoc.DocumentElement, OperationRequest.STATISTICS.SUM_OF_TIME_STAMP);
            string sumTotalFileSize         = XMLQuery.GetAttribute(xmlDoc.DocumentElement, OperationRequest.STATISTICS.SUM_TOTAL_FILE_SIZE);
            string fileSizeDisplay_file     = FileSystemOptions.GetFileSizeDisplayText(double.Parse(sumTotalFileSize));
            ModuleSummary sumInfo_file      = new ModuleSummary(sumText_file, timeStamps, sumFileCount, fileSizeDisplay_file);
            this._fileList.Add(sumInfo_file);
        }

        private ResponseReader GetStatisticalData(RequestReader reqReader)
        {
            // The eCTD statistics helper builds the XML for the folder. That XML becomes the
            // success payload of the request's own response and is read back as a ResponseReader,
            // the same type the remote call returns.
            string rootPath                 = reqReader.GetAttributeValue(PrototypeAttribute.ATTR_PATH);
            eCTDSeqStatisticalData statsCls = new eCTDSeqStatisticalData();
            string xmlStr                   = statsCls.GetStatisticalData(rootPath);
            reqReader.Response.SetStatusAsSuccess(xmlStr);
            string resXML                   = reqReader.Response.GetResponseXML();
            ResponseReader response         = new ResponseReader(resXML);
            return response;
        }

        #endregion
    }
}
