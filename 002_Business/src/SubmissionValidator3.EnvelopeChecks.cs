/*
 * Checks a submission's envelope metadata against the transmission being processed and appends
 * messages to target elements for each check that fails. A dictionary built from the given node
 * list supplies those target elements by key. The associated-submission subtree comes from the
 * submission frame's region document. Values read from it are written back to the submission frame
 * as envelope fields. A fixed run of checks follows: sequence number against the frame source,
 * four-digit format, a sequence lookup in the data frame, a region attribute against the latest
 * saved document, and per-child checks whose rule depends on the submission type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Business;

internal sealed partial class SubmissionValidator3 : IXmlNodeHandler
{
    /// <summary>
    /// Despite its name, this method only validates: its results are the messages appended through
    /// AppendMessageElement and the envelope fields set on the submission frame. One call can
    /// append several messages, one for each failing check.
    /// </summary>
    public void RemoveDuplicates(List<XmlNode> docElementsNotInMetadata)
    {
        // Step #1: Create a dictionary of elements that are not in Metadata
        Dictionary<string, XmlNode> notInMetadataDict = BuildNodeDictionary(docElementsNotInMetadata);


        // Step #2: Get the elements that receive the messages
        XmlDocument metadataTransSubmissionXmlDoc = GetSubmissionFrame().Submission.docRegion;

        // Each check sends its message to one target element fetched by key, so the message lands
        // next to the element that matches the check.
        XmlNode seqOrderTransElem = GetNodeByKey(notInMetadataDict, StringTable.Get(1595441710));

        XmlNode seqNumTransElem = GetNodeByKey(notInMetadataDict, StringTable.Get(1595442078));

        XmlNode folderTransElem = GetNodeByKey(notInMetadataDict, StringTable.Get(1595442114));

        XmlNode titleTransElem = GetNodeByKey(notInMetadataDict, StringTable.Get(1595449214));

        XmlNode regionNameTransElem = GetNodeByKey(notInMetadataDict, StringTable.Get(1595449038));
        XmlNode nesteAmtransSubXml = metadataTransSubmissionXmlDoc.DocumentElement;
        // The associated-submission element is read as a direct child of the region document's
        // root element.
        XmlNode assosiatedSubmissionElem = XMLQuery.GetSingleChild(nesteAmtransSubXml, StringTable.Get(1595426051));


        //Step 3: Process
        XmlNode leafRefElem = assosiatedSubmissionElem;
        XmlNode refElem = XMLQuery.GetSingleChild(leafRefElem, StringTable.Get(1595444782));
        // Walks two more levels down from the reference child to reach the element whose text
        // becomes the application number.
        XmlNode heIdRIElem = XMLQuery.GetSingleChild(refElem, StringTable.Get(1595426015));
        heIdRIElem = XMLQuery.GetSingleChild(heIdRIElem, StringTable.Get(1595426070));
        XmlNode seqElem = XMLQuery.GetSingleChild(leafRefElem, StringTable.Get(1595427118));
        // The same child name is read as a single node here, for the sequence-number text, and as
        // a list next, for the per-element checks in step 9.
        XmlNode leafSeqNumElem = XMLQuery.GetSingleChild(leafRefElem, StringTable.Get(1595426097));
        List<XmlNode> seqNumElements = XMLQuery.GetMultipleChildren(leafRefElem, StringTable.Get(1595426097));


        // Step 4: Application number
        string assosiatedSubmissionApplicationNumber = null;
        if (heIdRIElem != null)
        {
            assosiatedSubmissionApplicationNumber = heIdRIElem.InnerText;
        }


        // Step 5: Sequence number
        string refElemLeafSequenceNumText = null;
        if (leafSeqNumElem != null)
        {
            refElemLeafSequenceNumText = leafSeqNumElem.InnerText;
        }

        // Every call overwrites these envelope fields, and the date and the application type are
        // reset to empty.
        GetSubmissionFrame().envelopeAppNumber = assosiatedSubmissionApplicationNumber;
        GetSubmissionFrame().envelopSubDate = string.Empty;

        string submissionTypeInTransmissionMetadata = XMLQuery.GetAttribute(seqElem, StringTable.Get(1595413216));
        GetSubmissionFrame().envelopeSubmissionType = submissionTypeInTransmissionMetadata;
        // True when the submission type contains either of two substrings, and this choice selects
        // which rule step 9 applies to the child elements.
        bool envelopeSubmissionTypeBool = submissionTypeInTransmissionMetadata.Contains(StringTable.Get(1595501106)) || submissionTypeInTransmissionMetadata.Contains(StringTable.Get(1595501116));
        GetSubmissionFrame().envelopeApplicationType = string.Empty;


        // Step 6: ID_33	
        string errNotInMetadata_ID33 = null;
        string transmissionSeqNumber = GetFrameSource().sequenceInfo.sequenceNum;
        // Ordinal string equality, so "0001" and "1" count as different, and a missing reference
        // text differs from any non-null source number.
        if (transmissionSeqNumber != refElemLeafSequenceNumText)
        {
            errNotInMetadata_ID33 = StringTable.Get(1595467434) + transmissionSeqNumber + StringTable.Get(1595467333) + refElemLeafSequenceNumText + StringTable.Get(1595443591);
            AppendMessageElement(folderTransElem, errNotInMetadata_ID33);
        }

        // Step 7: ID_35
        bool sequenceErrorTest = refElemLeafSequenceNumText != null
                && refElemLeafSequenceNumText.Length == 4
                && TextOption.IsAllCharactersAreNumericDigits(refElemLeafSequenceNumText);

        // Passes only for exactly four digit characters: "0007" passes, while "07" and "00A7"
        // fail. A null text fails on the null test before the digit check is reached.
        if (!sequenceErrorTest)
        {
            string errNotInSeqNumFormat = StringTable.Get(1595467284) + refElemLeafSequenceNumText + StringTable.Get(1595467314);
            AppendMessageElement(seqNumTransElem, errNotInSeqNumFormat);
        }

        // If leaf-ref @sequence-number has the correct sequence number
        if (sequenceErrorTest)
        {
            string newRegInfName;
            // This lookup runs only for a well-formed sequence number, and a true result appends a
            // message naming the sequence returned through the out parameter.
            bool seqNumOrderGood = GetDataFrame().FindSequenceByLeafTitle(refElemLeafSequenceNumText, out newRegInfName);
            if (seqNumOrderGood)
            {
                string err_ID35 = StringTable.Get(1595483996) + newRegInfName + StringTable.Get(1595443591);
                AppendMessageElement(seqOrderTransElem, err_ID35);
            }
        }


        // Step 8: ID_37
        string lastSubFolderNameTemp;
        XmlDocument newRegionSubDoc = GetDataFrame().GetLatestLowerDocument(true, out lastSubFolderNameTemp);
        // A null document means nothing earlier has been saved, so the region comparison is
        // skipped.
        bool haveWeSavedAnyRegionsYet = newRegionSubDoc != null;
        if (haveWeSavedAnyRegionsYet)
        {
            string newRegInfName = XMLQuery.GetAttribute(newRegionSubDoc.DocumentElement, StringTable.Get(1595437837));
            string currentRegInfName = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, StringTable.Get(1595437837));

            // Compares the same root attribute of the latest saved document and the current
            // document. The message carries both folder names and both values.
            bool regionInfoNameAttrMisMatch = IsGreaterDecimal(newRegInfName, currentRegInfName);
            if (regionInfoNameAttrMisMatch)
            {
                string err_id_8 = StringTable.Get(1595482292) + GetSubmissionFrame().Submission.SequenceFolderName + StringTable.Get(1595482285) +
                    currentRegInfName + StringTable.Get(1595482181) + lastSubFolderNameTemp + StringTable.Get(1595482285) +
                    newRegInfName + StringTable.Get(1595443591);
                AppendMessageElement(regionNameTransElem, err_id_8);
            }
        }


        // Step 9:  ID_40
        if (seqNumElements.Count == 0)
        {
            // With no matching children at all, one message is appended and the type-dependent
            // checks are skipped.
            string err_id_40 = StringTable.Get(1595501103);
            AppendMessageElement(titleTransElem, err_id_40);
        }

        // ID_38	
        else if (!envelopeSubmissionTypeBool)
        {
            if (seqNumElements.Count == 1)
            {
                // For the other submission types, a single child must equal a fixed text, compared
                // case-sensitively. The message names only the submission type.
                if (!TextOption.TextEqualsWithCase(seqNumElements[0].InnerText, StringTable.Get(1595453242)))
                {
                    string err_ID_38 = StringTable.Get(1595482357) + submissionTypeInTransmissionMetadata + StringTable.Get(1595476396);
                    AppendMessageElement(titleTransElem, err_ID_38);
                }
            }
            else
            {
                // With several children, each one is compared, and each mismatch appends its own
                // message that also includes the offending text.
                for (int a = 0; a < seqNumElements.Count; a++)
                {
                    string text = seqNumElements[a].InnerText;
                    bool textEqualscare = TextOption.TextEqualsWithCase(text, StringTable.Get(1595453242));
                    if (!textEqualscare)
                    {
                        string err_ID_38_second = StringTable.Get(1595482357) + submissionTypeInTransmissionMetadata + StringTable.Get(1595501441) + text;
                        AppendMessageElement(titleTransElem, err_ID_38_second);
                    }
                }
            }
        }
        else if (envelopeSubmissionTypeBool)
        {
            // For the matching submission types, every child must instead pass Is4DigitSequence,
            // and each child that fails appends its own message.
            eCTDQuery eCTDUtil = new eCTDQuery();

            for (int c = 0; c < seqNumElements.Count; c++)
            {
                string text = seqNumElements[c].InnerText;
                bool seqNumStringTest = eCTDUtil.Is4DigitSequence(text);
                if (!seqNumStringTest)
                {
                    string err_ID_38_third = StringTable.Get(1595482357) + submissionTypeInTransmissionMetadata + StringTable.Get(1595501441) + text;
                    AppendMessageElement(titleTransElem, err_ID_38_third);
                }
            }
        }
    }
}
