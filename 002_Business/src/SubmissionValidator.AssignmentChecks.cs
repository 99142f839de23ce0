/*
 * Checks a submission's region XML against assignment rules and records each failed rule as a
 * message attached to a rule node chosen from the caller's node list. ValidateSubmission2 first
 * checks the shipping unit number against the latest lower server document. For submissions whose
 * version starts with "13.", it reads the first active assignment detail, compares its values with
 * the link resolver's entries, the application and sequence folders and the app-subtype lookup,
 * and copies them into the frame's envelope fields. A second stage runs only when the detail-same
 * rule node is present, and checks every assignment entry for counts, formats, lengths, code
 * mappings and consistency across entries.
 */
using System.Collections.Generic;
using System.Xml;
using Prototype.Business.Model.Lib;
using Prototype.Data;

internal sealed partial class SubmissionValidator : IXmlNodeHandler {
    /// <summary>
    /// Runs the assignment rules in a fixed order and returns nothing; results go out only through
    /// AppendRuleNode, AppendMessageElement and the frame's envelope fields. Later checks read
    /// variables set by earlier steps, such as hasActiveAssignment, applicationNumber,
    /// sequenceNumber and serverRegionDoc, so moving a block changes what it sees.
    /// </summary>
    public void ValidateSubmission2( List<XmlNode> nodes ) {            
        // Indexes the supplied nodes once, so the many FindNodeByKey calls below look them up by
        // key instead of rescanning the list. Each node found here is the target a failed check
        // attaches its message to; in this first stage they are passed to AppendRuleNode directly,
        // without a null check.
        Dictionary<string, XmlNode> nodeLookup = BuildNodeLookup( nodes );
        // The submission's own region document; every XPath query below runs against it, while
        // server-side values come from GetLatestLowerDocument instead.
        XmlDocument regionDoc = GetSubmissionFrame().Submission.docRegion;            

        XmlNode permitsNode = FindNodeByKey( nodeLookup, SubmissionStrings.PERMITS_section );
        XmlNode assignmentsHeaderNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_header );
        XmlNode assignmentsLcNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_lc );
        XmlNode assignmentsDetailNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_detail_header );
        XmlNode certificateNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_header );
        XmlNode activeFlagNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_active_flag );
        XmlNode assignmentTypeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_type );
        XmlNode assignmentNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignment_number );
        XmlNode typeNotActualNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_type_not_actl );
        XmlNode assignmentNumberNotActualNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignment_number_not_actl );
        XmlNode lcNotActualNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_lc_not_actl );
        XmlNode assignmentLcNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignment_lc_number_header );
        XmlNode assignmentLcNumberLengthNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignment_lc_number_length );
        XmlNode splitEstateSequenceNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_split_estate_sequence );
        XmlNode splitEstateSequenceLengthNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_split_estate_sequence_length );
        XmlNode splitEstateSequenceMatchNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_split_estate_sequence_match );
        XmlNode splitEstateSequenceZeroNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_split_estate_sequence_invalid_zero );
        XmlNode detailSameNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_detail_same );

        // Several first-stage checks attach their messages to these W98 and hsip targets rather
        // than to the PB_ASSIGNMENTS node their wording resembles; for example, the unit-number
        // mismatch goes to w98HeaderNode.
        XmlNode w98AtLeastNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_atleast );
        XmlNode w98HeaderNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_header );            
        XmlNode w98LengthNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_length );            
        XmlNode w98SplitEstateSequenceNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_split_estate_sequence );
        XmlNode w98LcNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_lc_number );
        XmlNode w98AssignmentNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_assignment_number_not_actl );
        XmlNode w98AuthorizationDateNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_date_of_authorization_not_actl );
        XmlNode hsipLast5Node = FindNodeByKey( nodeLookup, SubmissionStrings.PB_hsip_last5_not_actl );
        XmlNode hsipAssignmentNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_hsip_assignment_number_not_actl );
        XmlNode w98AccountNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.W98_account_number_not_actl );            

        // The assignment detail is read below only when the frame's RegVersion starts with "13.".
        // For any other version hasActiveAssignment stays false, so every check gated on it is
        // skipped, while the unit-number checks and the ungated second-stage checks still run.
        bool isVersion13 = GetSubmissionContext().GetSubmissionFrame().Submission.RegVersion.StartsWith( "13." );

        // Reads the unit number from general/addresses under the region root; a missing element
        // leaves unitNumber null going into the IsEmpty test.
        XmlNode generalNode = XMLQuery.GetSingleChild( regionDoc.DocumentElement, "general" );
        XmlNode addressesNode = XMLQuery.GetSingleChild( generalNode, "addresses" );

        //unit number
        XmlNode unitNumberNode = XMLQuery.GetSingleChild( addressesNode, "shipping_address_unit_number" );
        string unitNumber = null;            
        if ( unitNumberNode != null )
        {
            unitNumber = unitNumberNode.InnerText;
        }

        // An empty unit number fails twice, once under the certificate-number rule and once under
        // the W98 header, and the server comparison is not attempted.
        if ( TextOption.IsEmpty(unitNumber) ) {
            AppendRuleNode( certificateNumberNode, SubmissionStrings.PB_ASSIGNMENTS_MISSINGADDR_unit, MessageSeverity.FAIL, null );
            AppendRuleNode( w98HeaderNode, SubmissionStrings.W98_MISSINGADDR, MessageSeverity.FAIL, null );
        }
        else {
            // With a unit number present, it is compared with the one in the latest lower server
            // document. The revision from the out parameter goes into the message, so it names the
            // server revision that disagreed. When no server document comes back, no comparison is
            // made.
            XmlDocument serverDoc = GetLinkResolver().GetLatestLowerDocument(true, out string serverRevision);
            if (serverDoc != null)
            {
                XmlNode serverUnitNumberNode = serverDoc.SelectSingleNode("/*/general/addresses/shipping_address_unit_number");
                // A server document without the unit element is compared as an empty string, not
                // skipped.
                string serverUnitNumber = string.Empty;
                if (serverUnitNumberNode != null)
                {
                    serverUnitNumber = serverUnitNumberNode.InnerText;
                }
                // The comparison uses TextEqualsWithCase, whereas the attorney number check in the
                // second stage uses TextEquals.
                if (TextOption.TextEqualsWithCase(unitNumber, serverUnitNumber) == false)
                {
                    // The message carries the local unit number, the server revision and the
                    // server unit number, in that order.
                    string unitMessage = SubmissionStrings.PB_ASSIGNMENTS_MISSINGADDR_unit_match + unitNumber + SubmissionStrings.PB_SERVERNUM_REVISION + serverRevision + SubmissionStrings.PB_SERVERNUM_SERVER + serverUnitNumber;
                    AppendRuleNode(w98HeaderNode, unitMessage, MessageSeverity.FAIL, null);
                }
            }
        }

        // Values taken from the first active assignment detail. They stay null when none is found,
        // and hasActiveAssignment, left false in that case, guards every later check that uses
        // them.
        bool hasActiveAssignment = false;
        string applicationNumber = null, sequenceNumber = null, applicationType = null, submissionType = null, authorizationCode = null, certificateNumber = null;            
        // Code-to-description map used throughout: TryGetValue supplies description text for
        // messages, and ContainsKey decides whether a code counts as known.
        Dictionary<string, string> subTypeLookup = LoadAppSubTypeLookup();

        //get all the assignment info
        if ( isVersion13 )
        {
            // Scans assignment details in document order and stops at the first whose status
            // attribute parses as true. hasActiveAssignment is overwritten on every pass, so after
            // the loop it is true only when the break was reached; with no detail nodes it stays
            // false.
            XmlNodeList detailNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_detail );
            for ( int i = 0; i < detailNodes.Count; i++ )
            {
                XmlNode detailNode = detailNodes[i];
                string status = XMLQuery.GetAttribute( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_status );

                hasActiveAssignment = TextOption.GetBoolFromString(status);

                if ( hasActiveAssignment )
                {
                    //assignment number
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_type_container );
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate );

                    if ( detailNode != null )
                    {
                        applicationNumber = detailNode.InnerText;
                    }
                    applicationType = XMLQuery.GetAttribute( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_type );

                    //assignment sequence                     
                    detailNode = detailNodes[i];
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_sequence_container );
                    // Sequence container → certificate number: the text becomes certificateNumber
                    // and the element's lc attribute becomes submissionType.
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number );

                    if ( detailNode != null )
                    {
                        certificateNumber = detailNode.InnerText;
                    }
                    submissionType = XMLQuery.GetAttribute( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );

                    //check estate sequence                    
                    detailNode = detailNodes[i];
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_sequence_container );
                    // The authorization-date element under the sequence container supplies
                    // sequenceNumber from its text and authorizationCode from its lc attribute.
                    detailNode = XMLQuery.GetSingleChild( detailNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_authorization_date );

                    if ( detailNode != null )
                    {
                        sequenceNumber = detailNode.InnerText;
                    }
                    authorizationCode = XMLQuery.GetAttribute( detailNode, SubmissionStrings.PB_ASSIGNMENTS_authorization_date_lc );

                    // Only the first active detail feeds these values; any further active details
                    // are counted in the second stage, where more than one is a failure.
                    break;
                }
            }
        }

        if ( hasActiveAssignment )
        {
            // Asks the link resolver for the latest entry matching this certificate number and
            // code. A failure is added only when a code comes back and equals authorizationCode
            // exactly under ordinal ==; the message shows the code's description, the matched
            // sequence and the certificate number.
            GetLinkResolver().FindLatestMatchingEntry( certificateNumber, authorizationCode, out string matchedSequence, out string matchedCode );

            if ( matchedCode != null && authorizationCode == matchedCode )
            {
                // A code missing from the lookup leaves codeDescription null, which concatenates
                // into the message as empty text.
                subTypeLookup.TryGetValue( authorizationCode, out string codeDescription );
            
                string sequenceMatchMessage = SubmissionStrings.PB_ASSIGNMENTS_sequence_number_match_BEGIN + codeDescription + SubmissionStrings.PB_ASSIGNMENTS_sequence_number_match_MIDDLE + matchedSequence + SubmissionStrings.PB_ASSIGNMENTS_sequence_number_match_ID + certificateNumber;
                sequenceMatchMessage += SubmissionStrings.PB_ASSIGNMENTS_sequence_number_match_MIDDLE2;
                AppendRuleNode( hsipLast5Node, sequenceMatchMessage, MessageSeverity.FAIL, null );
            }

        }

        if ( hasActiveAssignment )
        {                
            // Fails when the resolver finds another version entry for this certificate whose code
            // differs from submissionType; both codes appear in the message by description. A null
            // lettersCode means no entry and no message.
            GetLinkResolver().FindOtherVersionEntry( certificateNumber, submissionType, out string lettersSequence, out string lettersCode );

            if ( lettersCode != null && submissionType != lettersCode )
            {
                subTypeLookup.TryGetValue( submissionType, out string currentDescription );
                subTypeLookup.TryGetValue( lettersCode, out string expectedDescription );

                string lettersMessage = SubmissionStrings.PB_ASSIGNMENTS_letters_match_BEGIN + currentDescription + SubmissionStrings.PB_ASSIGNMENTS_letters_match_MIDDLE + certificateNumber + SubmissionStrings.PB_ASSIGNMENTS_letters_match_ID + lettersSequence + SubmissionStrings.PB_ASSIGNMENTS_letters_match_END + expectedDescription;
                AppendRuleNode( hsipAssignmentNumberNode, lettersMessage, MessageSeverity.FAIL, null );
            }
        }

        if ( hasActiveAssignment )
        {
            string sequenceFolderName = GetSubmissionFrame().Submission.SequenceFolderName;
            // Looks up the highest sequence the resolver matches for this certificate within the
            // current sequence folder. A non-null result that differs from certificateNumber is
            // reported under the W98 account-number rule, with both values in the message.
            GetLinkResolver().FindHighestSequenceMatch( certificateNumber, sequenceFolderName, submissionType, out string splitSequence, out string splitCode );

            if ( splitSequence != null && certificateNumber != splitSequence )
            {
                string splitMessage = SubmissionStrings.PB_ASSIGNMENTS_split_estate_match_BEGIN + splitSequence + SubmissionStrings.PB_ASSIGNMENTS_split_estate_match_MIDDLE + certificateNumber + SubmissionStrings.PB_ASSIGNMENTS_split_estate_match_END;
                AppendRuleNode( w98AccountNumberNode, splitMessage, MessageSeverity.FAIL, null );
            }
        }

        if ( hasActiveAssignment )
        {
            // Copies the active assignment's values into the frame's envelope fields;
            // envelopeAppNumber is read again at the end of the second stage for the
            // multiple-application message.
            GetSubmissionFrame().envelopeAppNumber = applicationNumber;

            subTypeLookup.TryGetValue( applicationType, out string applicationTypeDescription );
            GetSubmissionFrame().envelopeApplicationType = applicationTypeDescription != null ? applicationType : applicationTypeDescription;

            // An application type with no entry in the lookup is reported as an unknown type code,
            // quoting the raw type.
            if ( applicationTypeDescription == null )
            {
                string typeCodeMessage = SubmissionStrings.PB_ASSIGNMENTS_type_code_error_BEGIN + applicationType + SubmissionStrings.PB_ASSIGNMENTS_type_code_error_END;
                AppendRuleNode( typeNotActualNode, typeCodeMessage, MessageSeverity.FAIL, null );
            }

            subTypeLookup.TryGetValue( submissionType, out string submissionTypeDescription );
            // The submission type is published as its description, falling back to the raw code
            // when the lookup has none.
            GetSubmissionFrame().envelopeSubmissionType = submissionTypeDescription != null ? submissionTypeDescription : submissionType;
        }

        // folderName comes from the application folder path via GetLowestPathEntry. regVersion is
        // read from the RegVersion attribute on the document element, a different source from the
        // frame's RegVersion used for isVersion13.
        string folderName = PathOptions.GetLowestPathEntry( GetSubmissionContext().sequenceInfo.applicationFolder );
        string regVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, "RegVersion");

        string folderAppNumber = folderName;
        // Only for the v31 version, every comma-separated prefix that the folder name starts with
        // is removed before comparison. Prefixes are tried in list order against the already
        // shortened name, Split does not trim the spaces around a prefix, and string.Replace
        // removes every occurrence, not only the leading one. With a prefix "X", "X123456" becomes
        // "123456".
        if (regVersion == SubmissionStrings.RegVersionNumber_v31)
        {
            string[] folderPrefixes = SubmissionStrings.PB_APPLICATION_ERROR_FOLDERS_PREFIX.Split(',');

            foreach (var folderPrefix in folderPrefixes)
            {
                if (folderAppNumber.StartsWith(folderPrefix) == true)
                {
                    folderAppNumber = folderAppNumber.Replace(folderPrefix, string.Empty);
                }
            }
        }


        //check app number against folder name
        if ( folderAppNumber != applicationNumber && hasActiveAssignment )
        {
            string folderMessage = SubmissionStrings.PB_ASSIGNMENTS_application_error_BEGIN + folderName + SubmissionStrings.PB_ASSIGNMENTS_application_error_MIDDLE + applicationNumber + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
            AppendRuleNode( assignmentNumberNotActualNode, folderMessage, MessageSeverity.FAIL, null );
        }


        //check app number length
        bool isValidAppNumber = applicationNumber != null && applicationNumber.Length == 6 && TextOption.IsAllCharactersAreNumericDigits( applicationNumber );

        if ( isValidAppNumber == false && hasActiveAssignment )
        {
            string appNumberMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR_BEGIN + applicationNumber + SubmissionStrings.PB_ASSIGNMENTS_ERROR_MIDDLE;
            AppendRuleNode( assignmentLcNumberLengthNode, appNumberMessage, MessageSeverity.FAIL, null );
        }

        //start check sequence           
        string expectedSequence = GetSubmissionContext().sequenceInfo.sequenceNum;
        // The expected sequence from sequenceInfo must equal the authorization-date text exactly,
        // including leading zeros, because != is an ordinal comparison; "0003" and "3" differ.
        if ( expectedSequence != sequenceNumber && hasActiveAssignment )
        {
            string sequenceMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR2_BEGIN + expectedSequence + SubmissionStrings.PB_ASSIGNMENTS_ERROR2_MIDDLE + sequenceNumber + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
            AppendRuleNode( splitEstateSequenceMatchNode, sequenceMessage, MessageSeverity.FAIL, null );
        }

        //check sequence length
        bool isValidSequence = sequenceNumber != null && sequenceNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits( sequenceNumber );
        if ( isValidSequence == false && hasActiveAssignment )
        {
            string sequenceLengthMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR2_LENGTH_BEGIN + sequenceNumber + SubmissionStrings.PB_ASSIGNMENTS_ERROR2_LENGTH_END;
            AppendRuleNode( splitEstateSequenceNode, sequenceLengthMessage, MessageSeverity.FAIL, null );
        }


        //check folder number and sequence number match
        if ( isValidSequence && hasActiveAssignment )
        {
            string folderSequence = null;
            bool isFolderMismatch = GetLinkResolver().FindSequenceByLeafTitle(sequenceNumber, out folderSequence);
            if ( isFolderMismatch )
            {
                string folderMatchMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR_FOLDER_MATCH_BEGIN + folderSequence + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
                AppendRuleNode( lcNotActualNode, folderMatchMessage, MessageSeverity.FAIL, null );
            }
        }

        //check folder number
        XmlDocument serverRegionDoc = GetLinkResolver().GetLatestLowerDocument(true, out string serverRevisionNumber);
        if ( serverRegionDoc != null && hasActiveAssignment )
        {
            string minimumVersion = SubmissionStrings.RegVersionNumber_v31;
            string documentVersion = XMLQuery.GetAttribute(GetSubmissionFrame().Submission.docRegion.DocumentElement, "RegVersion");

            // IsGreaterVersion receives the v31 constant first and the document's RegVersion
            // second. On true, the message lists the sequence folder, the document version, the
            // server revision and the v31 version.
            bool isNewerVersion = IsGreaterVersion( minimumVersion, documentVersion );

            if ( isNewerVersion )
            {
                string versionMessage = SubmissionStrings.PB_APPLICATION_ASSIGN_loaded_BEGIN + GetSubmissionFrame().Submission.SequenceFolderName + SubmissionStrings.PB_APPLICATION_ASSIGN_foldernum + documentVersion + SubmissionStrings.PB_APPLICATION_ASSIGN_revision + serverRevisionNumber + SubmissionStrings.PB_APPLICATION_ASSIGN_foldernum + minimumVersion + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
                AppendRuleNode( w98AuthorizationDateNode, versionMessage, MessageSeverity.FAIL, null );
            }
        }

        //end check sequence


        if ( detailSameNode != null )
        {
            XmlNode attorneyNumberHeaderNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_lc_number_header );
            XmlNode applicationNumberLengthNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_type_code_header );
            XmlNode cityStateNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignee_last_name_header );
            XmlNode assigneeNameNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignee_company_header );
            XmlNode appNumberDigitsNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_assignee_state_header );
            XmlNode stateMissingNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NO_SEQUENCE_NUMBER_header );
            XmlNode attorneyMismatchNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NO_OTHER_APP_SEQUENCE_NUMBER_header );
            XmlNode noAssignmentNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NO_OTHER_APP_APP_NUMBER_header );
            XmlNode multipleAssignmentNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_MULTIPLE_APP_header );
            XmlNode typeCodeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_TYPE_CODE_header );
            XmlNode submissionTypeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_TYPE_header );
            XmlNode applicationTypeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NUMBER_header );
            XmlNode applicationTypeLcNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NUMBER2_header );
            XmlNode filingChildrenNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_FILING_header );
            XmlNode filingChildren2Node = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_NO_MATCHIING_APP_DATA_header );
            XmlNode assigningPartyNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_LINE_header );
            XmlNode stateInvalidNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_LINE2_header );
            XmlNode singleSubmissionTypeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_single_submission_type_header );
            XmlNode singleAuthorizationCodeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_single_authorization_code_header );
            XmlNode singleApplicationTypeNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_single_application_type_header );
            XmlNode singleApplicationNumberNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_single_application_number_header );
            XmlNode sequenceFolderMissingNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_APPLICATION_SEQUENCE_FOLDER_MISSING_header );
            XmlNode attributeCodesNode = FindNodeByKey( nodeLookup, SubmissionStrings.PB_ASSIGNMENTS_attribute_codes_header );

            // Six element-path and attribute-name pairs are checked against subTypeLookup by
            // ValidateAttributeCodes, and all of them report to the same attribute-codes rule
            // node.
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.PB_ASSIGNMENTS_assignment_lc_number, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc, subTypeLookup );
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.PB_ASSIGNMENTS_authorization_date_path, SubmissionStrings.PB_ASSIGNMENTS_authorization_date_lc, subTypeLookup );
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_path, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_type, subTypeLookup );
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.SERIAL_lc_num, SubmissionStrings.ATTRIBNAME_LC, subTypeLookup );
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.SERIAL_seq_num, SubmissionStrings.ATTRIBNAME_SEQ, subTypeLookup );
            ValidateAttributeCodes( attributeCodesNode, SubmissionStrings.SERIAL_assignment_type, SubmissionStrings.ATTRIBNAME_MENU_ASSIGNMENT_TYPE, subTypeLookup );

            // Counts active details across the whole document, regardless of isVersion13 and of
            // the break in the first scan. Zero or more than one active detail each give a
            // failure; exactly one leads to the folder check, using the last active node the loop
            // saw.
            XmlNodeList assignmentNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_detail );
            XmlNode activeAssignmentNode = null;

            int activeCount = 0;
            for ( int i = 0; i < assignmentNodes.Count; i++ )
            {
                XmlNode assignmentNode = assignmentNodes[i];
                string activeStatus = XMLQuery.GetAttribute( assignmentNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_status );

                bool isActive = TextOption.GetBoolFromString(activeStatus);
                if (isActive)
                {
                    activeAssignmentNode = assignmentNode;
                    activeCount++;
                }
            }


            if ( activeCount < 1 )
            {
                string noAssignmentMessage = SubmissionStrings.PB_APPLICATION_NO_ASSIGNMENTEA_msg;
                AppendRuleNode( noAssignmentNode, noAssignmentMessage, MessageSeverity.FAIL, null );
            }

            else if ( activeCount > 1 )
            {
                string multipleAssignmentMessage = SubmissionStrings.PB_APPLICATION_MULTIPLE_ASSIGNMENTEA_msg;
                AppendRuleNode( multipleAssignmentNode, multipleAssignmentMessage, MessageSeverity.FAIL, null );
            }
            else
            {
                // For a single active detail, the certificate-number text names a sequence folder;
                // it is joined to the application folder with PathOptions.Combine, and a folder
                // that does not exist is a failure quoting that name.
                XmlNode sequenceNode = XMLQuery.GetSingleChild( activeAssignmentNode, SubmissionStrings.PB_ASSIGNMENTS_sequence_container );
                sequenceNode = XMLQuery.GetSingleChild( sequenceNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number );

                string sequenceFolder = sequenceNode.InnerText;

                string sequencePath = PathOptions.Combine( GetSubmissionContext().sequenceInfo.applicationFolder, sequenceFolder );
                bool folderExists = FileSystemOptions.VerifyFolderExists( sequencePath );


                if ( folderExists == false )
                {
                    string folderMissingMessage = SubmissionStrings.PB_APPLICATION_ASSIGNMENTEA_missing_BEGIN + sequenceFolder + SubmissionStrings.PB_APPLICATION_ASSIGNMENTEA_missing_END;
                    AppendRuleNode( sequenceFolderMissingNode, folderMissingMessage, MessageSeverity.FAIL, null );
                }
            }


            // All assignment lc number elements; this list is reused by every later per-entry loop
            // in this stage. The loop below reassigns sequenceNumber and isValidSequence, so their
            // first-stage values are gone after it.
            XmlNodeList lcNumberNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_assignment_lc_number );

            for ( int i = 0; i < lcNumberNodes.Count; i++ )
            {
                sequenceNumber = lcNumberNodes[i].InnerText;

                // Same four-digit rule as the first stage, but applied to every entry and reported
                // under the detail-same rule, once for each invalid entry.
                isValidSequence = sequenceNumber != null && sequenceNumber.Length == 4 && TextOption.IsAllCharactersAreNumericDigits( sequenceNumber );

                if ( isValidSequence == false && hasActiveAssignment )
                {
                    string lcNumberMessage = SubmissionStrings.PB_APPLICATION_ASSIGNMENTEA_BEGIN + sequenceNumber + SubmissionStrings.PB_ASSIGNMENTS_ERROR2_LENGTH_END;
                    AppendRuleNode( detailSameNode, lcNumberMessage, MessageSeverity.FAIL, null );
                }
            }

            // The attorney number must be exactly nine digits. A missing element gives null, which
            // fails, and the null prints as empty text in the message.
            if ( attorneyNumberHeaderNode != null && hasActiveAssignment )
            {
                XmlNode attorneyNode = regionDoc.SelectSingleNode( SubmissionStrings.PB_APPLICATION_ATTORNEY_NUMBER_header );

                string attorneyNumber = attorneyNode != null ? attorneyNode.InnerText : null;


                bool isValidAttorneyNumber = attorneyNumber != null && attorneyNumber.Length == 9 && TextOption.IsAllCharactersAreNumericDigits( attorneyNumber );

                if ( !isValidAttorneyNumber )
                {
                    string attorneyMessage = SubmissionStrings.PB_APPLICATION_ATTORNEY_NUMBER1_BEGIN + attorneyNumber + SubmissionStrings.PB_APPLICATION_ATTORNEY_NUMBER1_END;
                    AppendRuleNode( attorneyNumberHeaderNode, attorneyMessage, MessageSeverity.FAIL, null );
                }

                // The number is compared with the server's only when a server document was fetched
                // and contains the element; otherwise no mismatch can be reported.
                if ( serverRegionDoc != null && hasActiveAssignment )
                {
                    XmlNode serverAttorneyNode = serverRegionDoc.SelectSingleNode( SubmissionStrings.PB_APPLICATION_ATTORNEY_NUMBER_header );

                    if ( serverAttorneyNode != null )
                    {
                        string serverAttorneyNumber = serverAttorneyNode.InnerText;

                        bool isSameAttorney = TextOption.TextEquals( serverAttorneyNumber, attorneyNumber );

                        if ( !isSameAttorney )
                        {
                            // Mismatch message: sequence folder, local attorney number, server
                            // revision and server attorney number, separated by the transactnum
                            // text.
                            string attorneyMismatchMessage = SubmissionStrings.PB_APPLICATION_ASSIGN_loaded_BEGIN + GetSubmissionFrame().Submission.SequenceFolderName + SubmissionStrings.PB_APPLICATION_ASSIGN_transactnum + attorneyNumber + SubmissionStrings.PB_APPLICATION_ASSIGN_revision + serverRevisionNumber + SubmissionStrings.PB_APPLICATION_ASSIGN_transactnum + serverAttorneyNumber + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
                            AppendRuleNode( attorneyMismatchNode, attorneyMismatchMessage, MessageSeverity.FAIL, null );
                        }
                    }
                }
            }


            // Each application-number value longer than 128 characters fails, once per value, with
            // its length appended; exactly 128 passes.
            if ( applicationNumberLengthNode != null && hasActiveAssignment )
            {
                XmlNodeList applicationNumberNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENT_APPLICATION_NUMBER1 );
                for ( int i = 0; i < applicationNumberNodes.Count; i++ )
                {
                    string applicationNumberValue = applicationNumberNodes[i].InnerText;

                    bool isTooLong = applicationNumberValue != null && applicationNumberValue.Length > 128;

                    if ( isTooLong )
                    {
                        string applicationNumberMessage = SubmissionStrings.PB_APPLICATION_NUMBER_invalid_BEGIN + applicationNumberValue + SubmissionStrings.PB_APPLICATION_APPLICATIONNUM_ERROR + applicationNumberValue.Length;
                        AppendRuleNode( applicationNumberLengthNode, applicationNumberMessage, MessageSeverity.FAIL, null );
                    }
                }
            }

            // Assignee last names longer than 64 characters fail with their length appended. This
            // check does not depend on hasActiveAssignment.
            if ( assigneeNameNode != null )
            {
                XmlNodeList assigneeNameNodes = regionDoc.SelectNodes( SubmissionStrings.PB_APPLICATION_ASSIGNEE_LAST_NAME );

                for ( int i = 0; i < assigneeNameNodes.Count; i++ )
                {
                    string assigneeName = assigneeNameNodes[i].InnerText;


                    bool isNameTooLong = assigneeName != null && assigneeName.Length > 64;

                    if ( isNameTooLong )
                    {
                        string assigneeNameMessage = SubmissionStrings.PB_APPLICATION_NAME_invalid_BEGIN + assigneeName + SubmissionStrings.PB_APPLICATION_ASSIGNEE_ERROR + assigneeName.Length;
                        AppendRuleNode( assigneeNameNode, assigneeNameMessage, MessageSeverity.FAIL, null );
                    }
                }
            }

            // Every certificate value must be six digits, the same rule as the first-stage
            // application number; isValidAppNumber is reused and overwritten here.
            if ( appNumberDigitsNode != null && hasActiveAssignment )
            {
                XmlNodeList certificateValueNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_certificate_path );

                for ( int i = 0; i < certificateValueNodes.Count; i++ )
                {
                    string certificateValue = certificateValueNodes[i].InnerText;

                    isValidAppNumber = certificateValue != null && certificateValue.Length == 6 && TextOption.IsAllCharactersAreNumericDigits( certificateValue );

                    if ( isValidAppNumber == false )
                    {
                        string certificateValueMessage = SubmissionStrings.PB_APPLICATION_ZIP_invalid_BEGIN + certificateValue + SubmissionStrings.PB_APPLICATION_ZIP_ERROR;
                        AppendRuleNode( appNumberDigitsNode, certificateValueMessage, MessageSeverity.FAIL, null );
                    }
                }
            }

            // For each city-state element, a city attribute longer than 30 characters fails with
            // its length; a missing city attribute skips only this length test.
            if ( cityStateNode != null )
            {
                XmlNodeList cityStateNodes = regionDoc.SelectNodes( SubmissionStrings.PB_APPLICATION_CITY_STATE );


                for ( int i = 0; i < cityStateNodes.Count; i++ )
                {
                    string city = XMLQuery.GetAttribute( cityStateNodes[i], SubmissionStrings.ATTRIBNAME_CITY );
                    string state = XMLQuery.GetAttribute( cityStateNodes[i], SubmissionStrings.ATTRIBNAME_STATE );

                    if ( city != null )
                    {
                        bool isCityTooLong = city.Length > 30;

                        if ( isCityTooLong )
                        {
                            string cityMessage = SubmissionStrings.PB_ASSIGNEE_CITY_INVALID + city + SubmissionStrings.PB_APPLICATION_CITY_STATE_ERROR + city.Length;
                            AppendRuleNode( cityStateNode, cityMessage, MessageSeverity.FAIL, null );
                        }
                    }

                    // An empty state fails, and the message names the city, which prints as empty
                    // text when it is null. A non-empty state goes to IsValidDateString, and a
                    // false result adds an INFO message through AppendMessageElement rather than a
                    // failure.
                    if ( TextOption.IsEmpty(state) )
                    {
                        string stateMissingMessage = SubmissionStrings.PB_APPLICATION_STATE_ASSIGNEE_ERROR + city + SubmissionStrings.PB_ASSIGNMENTS_application_error_END;
                        AppendRuleNode( stateMissingNode, stateMissingMessage, MessageSeverity.FAIL, null );
                    }

                    else if ( !TextOption.IsEmpty(state) )
                    {
                        bool isValidState = IsValidDateString( state );

                        if ( !isValidState )
                        {
                            string stateInvalidMessage = SubmissionStrings.PB_APPLICATION_STATE_INVALID + state + SubmissionStrings.PB_APPLICATION_STATE_INVALID2;
                            AppendMessageElement( stateInvalidNode, stateInvalidMessage, MessageSeverity.INFO, null );
                        }
                    }
                }
            }

            if ( typeCodeNode != null )
            {
                // GetElementsByTagName matches elements at any depth. Each assignment-type
                // attribute is lower-cased and trimmed before the lookup, so " Foo " is looked up
                // as "foo", while the message shows the value as written.
                XmlNodeList assignmentTypeNodes = regionDoc.GetElementsByTagName( SubmissionStrings.SERIAL_assn_number );

                for ( int i = 0; i < assignmentTypeNodes.Count; i++ )
                {
                    string typeValue = XMLQuery.GetAttribute( assignmentTypeNodes[i], SubmissionStrings.ATTRIBNAME_MENU_ASSIGNMENT_TYPE );
                    string normalizedType = typeValue.ToLower().Trim();
                    bool isUnknownType = !subTypeLookup.ContainsKey( normalizedType );
                    if ( isUnknownType )
                    {
                        string unknownTypeMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR3_BEGIN + typeValue + SubmissionStrings.PB_ASSIGNMENTS_ERROR3_END;
                        AppendRuleNode( typeCodeNode, unknownTypeMessage, MessageSeverity.FAIL, null );
                    }
                }
            }

            // For each lc entry whose code has a non-empty description, mapping A may give the
            // allowed sub-codes as text. The test is string.Contains, a substring search: with
            // allowed text "ab,cd", sub-code "b" passes too. An empty sub-code fails whenever a
            // mapping exists, and codes without a mapping are not checked.
            if ( submissionTypeNode != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );
                    string subCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.ATTRIBNAME_MENU_SUBMISSION_TYPE );
                    string sequenceDescription = string.Empty;
                    bool hasSequenceCode = subTypeLookup.ContainsKey(sequenceCode);
                    if ( hasSequenceCode )
                    {
                        sequenceDescription = subTypeLookup[sequenceCode];
                    }

                    bool hasDescription = !TextOption.IsEmpty(sequenceDescription);
                    if ( hasDescription )
                    {
                        Dictionary<string, string> mappingA = BuildCodeMappingA();
                        string allowedSubCodes = string.Empty;
                        bool hasMapping = mappingA.ContainsKey(sequenceCode);
                        if ( hasMapping )
                        {
                            allowedSubCodes = mappingA[sequenceCode];
                            bool isSubCodeMismatch = !allowedSubCodes.Contains( subCode ) || TextOption.IsEmpty(subCode);
                            if ( isSubCodeMismatch )
                            {
                                string subCodeMessage = SubmissionStrings.PB_ASSIGNMENTS_assignment_type_error_BEGIN + subCode + SubmissionStrings.PB_ASSIGNMENTS_assignment_type_errorb + allowedSubCodes + SubmissionStrings.PB_ASSIGNMENTS_assignment_type_errorc + sequenceCode;
                                AppendRuleNode( submissionTypeNode, subCodeMessage, MessageSeverity.FAIL, null );
                            }


                        }
                    }
                }
            }



            // Unknown sequence codes fail. A known code with a mapping-B entry needs an
            // authorization code contained in the allowed text, read from the authorization-date
            // element under the lc entry's parent; the substring and empty-value rules match those
            // of the sub-code check.
            if ( applicationTypeNode != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );

                    bool isUnknownCode = !subTypeLookup.ContainsKey(sequenceCode);
                    if ( isUnknownCode )
                    {
                        string unknownCodeMessage = SubmissionStrings.PB_APPLICATION_TYPE_code_BEGIN + sequenceCode + SubmissionStrings.PB_ASSIGNMENTS_ERROR3_END;
                        AppendRuleNode( applicationTypeNode, unknownCodeMessage, MessageSeverity.FAIL, null );
                    }
                    else
                    {
                        Dictionary<string, string> mappingB = BuildCodeMappingB();
                        string allowedAuthorizationCodes = string.Empty;
                        bool hasMapping = mappingB.ContainsKey(sequenceCode);
                        if ( hasMapping )
                        {
                            allowedAuthorizationCodes = mappingB[sequenceCode];

                            XmlNode authorizationNode = XMLQuery.GetSingleChild( lcNumberNodes[i].ParentNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_authorization_date );
                            string authorizationValue = XMLQuery.GetAttribute( authorizationNode, SubmissionStrings.PB_ASSIGNMENTS_authorization_date_lc );
                            bool isAuthorizationMismatch = !allowedAuthorizationCodes.Contains( authorizationValue ) || TextOption.IsEmpty(authorizationValue);

                            if ( isAuthorizationMismatch )
                            {
                                string authorizationMessage = SubmissionStrings.APPLICATION_TYPE_code_mismatch_BEGIN + authorizationValue + SubmissionStrings.PB_ASSIGNMENTS_assignment_type_errorb + allowedAuthorizationCodes + SubmissionStrings.PB_ASSIGNMENTS_assignment_type_errorc + sequenceCode;
                                AppendRuleNode( applicationTypeNode, authorizationMessage, MessageSeverity.FAIL, null );
                            }
                        }
                    }
                }
            }

            // From each lc entry the code climbs two parents, then descends through the type
            // container to the certificate, the same child path the first stage uses, to read the
            // certificate type. An unknown type fails; a known type with a mapping-C entry must
            // have the lc code contained in its allowed text.
            if ( applicationTypeLcNode != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );
                    XmlNode certificateNode = lcNumberNodes[i].ParentNode.ParentNode;

                    certificateNode = XMLQuery.GetSingleChild( certificateNode, SubmissionStrings.PB_ASSIGNMENTS_type_container );
                    certificateNode = XMLQuery.GetSingleChild( certificateNode, SubmissionStrings.PB_ASSIGNMENTS_certificate );

                    string certificateType = XMLQuery.GetAttribute( certificateNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_type );
                    bool isUnknownCertificateType = !subTypeLookup.ContainsKey(certificateType);
                    if ( isUnknownCertificateType )
                    {
                        string unknownCertificateMessage = SubmissionStrings.PB_APPLICATION_TYPE_code_BEGIN + certificateType + SubmissionStrings.PB_ASSIGNMENTS_ERROR3_END;
                        AppendRuleNode( applicationTypeLcNode, unknownCertificateMessage, MessageSeverity.FAIL, null );
                    }
                    else
                    {
                        Dictionary<string, string> mappingC = BuildCodeMappingC();
                        string allowedSequenceCodes = string.Empty;
                        bool hasMapping = mappingC.ContainsKey(certificateType);
                        if ( hasMapping )
                        {
                            allowedSequenceCodes = mappingC[certificateType];

                            bool isSequenceCodeMismatch = !allowedSequenceCodes.Contains( sequenceCode );
                            if ( isSequenceCodeMismatch )
                            {
                                string sequenceCodeMessage = SubmissionStrings.PB_APPLICATION_TYPE_code_BEGIN + sequenceCode + SubmissionStrings.PB_ASSIGNMENTS_assignment_type_errorb + allowedSequenceCodes + SubmissionStrings.PB_ASSIGNMENTS_errorlc + certificateType;
                                AppendRuleNode( applicationTypeLcNode, sequenceCodeMessage, MessageSeverity.FAIL, null );
                            }

                        }
                    }

                }
            }

            // Only the first entry whose code equals the filing code triggers this check, and the
            // break ends the loop whether or not a message was added. The document must then have
            // at least one node at the LC_NO_CHILDREN path.
            if ( filingChildrenNode != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );

                    bool isFiling = TextOption.TextEquals( sequenceCode, SubmissionStrings.PB_ASSIGNMENT_TP_FILING );
                    if ( isFiling )
                    {
                        XmlNodeList filingChildren = regionDoc.SelectNodes( SubmissionStrings.PB_APPLICATION_LC_NO_CHILDREN );
                        if ( filingChildren.Count <= 0 )
                        {
                            string filingChildrenMessage = SubmissionStrings.PB_APPLICATION_ATTORNEY1_missing;
                            AppendRuleNode( filingChildrenNode, filingChildrenMessage, MessageSeverity.FAIL, null );
                        }
                        break;

                    }
                }
            }

            // Same trigger and single pass as the check above, but it looks for nodes at the
            // LC_NO_CHILDREN1 path and reports a separate message.
            if ( filingChildren2Node != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );

                    bool isFiling = TextOption.TextEquals( sequenceCode, SubmissionStrings.PB_ASSIGNMENT_TP_FILING );
                    if ( isFiling )
                    {
                        XmlNodeList filingChildren = regionDoc.SelectNodes( SubmissionStrings.PB_APPLICATION_LC_NO_CHILDREN1 );

                        if ( filingChildren != null && !(filingChildren.Count > 0) )
                        {
                            string filingChildrenMessage = SubmissionStrings.PB_APPLICATION_ATTORNEY2_missing;
                            AppendRuleNode( filingChildren2Node, filingChildrenMessage, MessageSeverity.FAIL, null );
                        }
                        break;

                    }
                }
            }

            // For the first filing entry, every assignment-number element whose assignment type
            // differs from the assigning-party value adds an INFO message with that type's
            // description, which is null for a type missing from the lookup.
            if ( assigningPartyNode != null && hasActiveAssignment )
            {
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );

                    bool isFiling = TextOption.TextEquals( sequenceCode, SubmissionStrings.PB_ASSIGNMENT_TP_FILING );
                    if ( isFiling )
                    {
                        XmlNodeList partyNodes = regionDoc.GetElementsByTagName( SubmissionStrings.SERIAL_assn_number );
                        for ( int k = 0; k < partyNodes.Count; k++ )
                        {
                            XmlNode partyNode = partyNodes[k];
                            if ( partyNode.NodeType == XmlNodeType.Element )
                            {
                                string partyName = partyNode.Name;

                                bool isAssignmentElement = TextOption.TextEquals( partyName, SubmissionStrings.SERIAL_assn_number );
                                if ( isAssignmentElement )
                                {
                                    partyName = XMLQuery.GetAttribute( partyNode, SubmissionStrings.ATTRIBNAME_MENU_ASSIGNMENT_TYPE );
                                    subTypeLookup.TryGetValue( partyName, out string partyDescription );

                                    bool isNotAssigningParty = !TextOption.TextEquals( partyName, SubmissionStrings.ATTRIBVALUE_NAME_ASSIGNING_PARTY );
                                    if ( isNotAssigningParty )
                                    {
                                        string partyMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR4_BEGIN + partyDescription;
                                        AppendMessageElement( assigningPartyNode, partyMessage, MessageSeverity.INFO, null );
                                    }
                                }
                            }
                        }
                        break;

                    }
                }
            }

            // The dictionary works as a set of lower-cased, trimmed lc codes. The loop stops when
            // a second distinct code appears, so the failure is added once: "a", " A ", "b" gives
            // keys "a" then "b" and fails on the third entry.
            if ( singleSubmissionTypeNode != null )
            {
                Dictionary<string, string> submissionTypes = new Dictionary<string, string>();
                for ( int i = 0; i < lcNumberNodes.Count; i++ )
                {
                    string sequenceCode = XMLQuery.GetAttribute( lcNumberNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_sequence_lc );
                    sequenceCode = sequenceCode.ToLower().Trim();
                    bool isNewType = !submissionTypes.ContainsKey(sequenceCode);
                    if ( isNewType )
                    {
                        submissionTypes.Add( sequenceCode, string.Empty );
                    }
                    bool hasMultipleTypes = submissionTypes.Count > 1;
                    if ( hasMultipleTypes )
                    {
                        string multipleTypesMessage = SubmissionStrings.PB_ASSIGNMENTS_ERROR5;
                        AppendRuleNode( singleSubmissionTypeNode, multipleTypesMessage, MessageSeverity.FAIL, null );
                        break;
                    }
                }

            }

            // Same distinct-value rule applied to authorization-date codes; a second distinct code
            // adds one failure and ends the loop.
            if ( singleAuthorizationCodeNode != null )
            {
                Dictionary<string, string> authorizationCodes = new Dictionary<string, string>();
                XmlNodeList authorizationNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_authorization_date_path );

                for ( int i = 0; i < authorizationNodes.Count; i++ )
                {
                    string authorizationValue = XMLQuery.GetAttribute( authorizationNodes[i], SubmissionStrings.PB_ASSIGNMENTS_authorization_date_lc );
                    authorizationValue = authorizationValue.ToLower().Trim();
                    bool isNewCode = !authorizationCodes.ContainsKey(authorizationValue);
                    if ( isNewCode )
                    {
                        authorizationCodes.Add( authorizationValue, string.Empty );
                    }
                    bool hasMultipleCodes = authorizationCodes.Count > 1;
                    if ( hasMultipleCodes )
                    {
                        string multipleCodesMessage = SubmissionStrings.PB_ASSIGNMENTS_DOA_ERROR;
                        AppendRuleNode( singleAuthorizationCodeNode, multipleCodesMessage, MessageSeverity.FAIL, null );
                        break;
                    }
                }

            }

            // Same distinct-value rule applied to certificate types. The message appends the
            // OuterXml of the element that introduced the second type, so the user can locate it.
            if ( singleApplicationTypeNode != null )
            {
                Dictionary<string, string> certificateTypes = new Dictionary<string, string>();
                XmlNodeList certificateNodes = regionDoc.SelectNodes( SubmissionStrings.PB_ASSIGNMENTS_certificate_path );
                for ( int i = 0; i < certificateNodes.Count; i++ )
                {
                    string certificateType = XMLQuery.GetAttribute( certificateNodes[i], SubmissionStrings.PB_ASSIGNMENTS_certificate_number_type );
                    certificateType = certificateType.ToLower().Trim();
                    bool isNewCertificateType = !certificateTypes.ContainsKey(certificateType);
                    if ( isNewCertificateType )
                    {
                        certificateTypes.Add( certificateType, string.Empty );
                    }
                    bool hasMultipleCertificateTypes = certificateTypes.Count > 1;
                    if ( hasMultipleCertificateTypes )
                    {
                        string multipleCertificateTypesMessage = SubmissionStrings.PB_ASSIGNMENTS_TYPE_ERROR + certificateNodes[i].OuterXml;
                        AppendRuleNode( singleApplicationTypeNode, multipleCertificateTypesMessage, MessageSeverity.FAIL, null );
                        break;
                    }
                }

                // Runs only inside the certificate-type block, so both rule nodes must be present.
                // Each certificate is keyed as its text plus "|" plus its authorization-date text:
                // "123456|0001" and "123456|0002" are two keys and fail, while repeats of one pair
                // do not.
                if ( singleApplicationNumberNode != null )
                {
                    Dictionary<string, string> applicationKeys = new Dictionary<string, string>();
                    for ( int i = 0; i < certificateNodes.Count; i++ )
                    {
                        string certificateValue = certificateNodes[i].InnerText;

                        // Climbs two parents and descends through the sequence container,
                        // mirroring the first stage; a certificate with no authorization element
                        // gets an empty second part in its key.
                        XmlNode authorizationNode = certificateNodes[i].ParentNode.ParentNode;
                        authorizationNode = XMLQuery.GetSingleChild( authorizationNode, SubmissionStrings.PB_ASSIGNMENTS_sequence_container );
                        authorizationNode = XMLQuery.GetSingleChild( authorizationNode, SubmissionStrings.PB_ASSIGNMENTS_certificate_number_authorization_date );
                        string authorizationValue = string.Empty;
                        bool hasAuthorizationNode = authorizationNode != null;
                        if ( hasAuthorizationNode )
                        {
                            authorizationValue = authorizationNode.InnerText;
                        }

                        string applicationKey = certificateValue + "|" + authorizationValue;

                        bool isNewKey = !applicationKeys.ContainsKey(applicationKey);
                        if ( isNewKey )
                        {
                            applicationKeys.Add( applicationKey, string.Empty );
                        }
                    }

                    bool hasMultipleApplications = applicationKeys.Count > 1;
                    if ( hasMultipleApplications )
                    {
                        // The message ends with envelopeAppNumber, which is assigned only when an
                        // active assignment was found in the first stage.
                        string multipleApplicationsMessage = SubmissionStrings.PB_ASSIGNMENTS_error6 + GetSubmissionFrame().envelopeAppNumber;
                        AppendRuleNode( singleApplicationNumberNode, multipleApplicationsMessage, MessageSeverity.FAIL, null );
                    }
                }
            }
        }
    }
}
