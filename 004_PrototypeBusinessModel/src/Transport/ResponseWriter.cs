namespace Prototype.Business.Model.Transport
{
    using Prototype.Business.Model.Lib;
    using ICSharpCode.SharpZipLib.Zip;


    /// <summary>Prototype Response writer class</summary>
    public class ResponseWriter
    {
        /// <summary>Xml Property writer instance</summary>
        private XMLPropertyWriter writer = null;

        /// <summary>Flag to hold the status of success</summary>
        private bool isSuccessStatus = true;

        /// <summary>Constructor</summary>
        /// <param name="request"> Request reader</param>
        public ResponseWriter(RequestReader request)
        {
            // This writer uses the same Prototype Request and appends new nodes to ite
            this.writer = new XMLPropertyWriter(request.xmlRequestString);
        }

        /// <summary>PAdd successful data in the response</summary>
        /// <param name="name">     Name of the Property</param>
        /// <param name="value">    Value of the property</param>
        public void SetProperty(string name, string value)
        {
            // The writer refuses a name already set, so a second call with one name throws; use
            // ReplaceProperty for a single value.
            this.writer.AddProperty(name, value);
        }

        /// <summary>Replaces the value of the Property</summary>
        /// <param name="name">  Name</param>
        /// <param name="value"> Value</param>
        public void ReplaceProperty(string name, string value)
        {
            this.writer.ReplaceProperty(name, value);
        }

        /// <summary>
        /// Sets the records affected count
        /// @parem count   Integer value representing the records affected
        /// </summary>
        public void SetRecordsAffected(int count)
        {
            // Uses Replace, so calling this again overwrites the earlier count.
            this.writer.ReplaceProperty(PrototypeTag.RESPONSE_RECORDS_AFFECTED, count.ToString());
        }

        /// <summary>
        /// Sets the status of the Response as Success
        /// In turn, these are set in the response document
        ///     [RESPONSE_DETAILS] with value of [SUCCESS]
        ///     [RESPONSE]  Sets the parm as Success data of the response
        ///                  (Only string value is accepted)
        /// </summary>
        public void SetStatusAsSuccess(string response)
        {
            this.isSuccessStatus = true;
            // The first status set wins: once RESPONSE_DETAILS exists, neither status method
            // writes again, yet isSuccessStatus still changes, so IsSuccess() can disagree with
            // the XML.
            if (!this.writer.IsPropertyExists(PrototypeTag.RESPONSE_DETAILS))
            {
                this.writer.AddProperty(PrototypeTag.RESPONSE_DETAILS, PrototypeConstants.SUCCESS);
                this.writer.AddProperty(PrototypeTag.RESPONSE, response);
            }
        }

        /// <summary>
        /// Sets the status of the Response as Success
        /// In turn, these are set in the response document
        ///     [RESPONSE_DETAILS] with value of [SUCCESS]
        ///     [RESPONSE]  Sets the parm as Success data of the response
        ///                  (Only string value is accepted)
        /// </summary>
        /// <param name="data1"> Success data 1 value</param>
        public void SetStatusAsSuccess(string response, string data1)
        {
            this.SetStatusAsSuccess(response);
            // Data1 is appended even when an earlier status call was ignored, so a failure
            // response can end up carrying success data.
            this.writer.AddProperty(PrototypeTag.RESPONSE_DATA_1, data1);
        }

        /// <summary>
        /// Sets the status of the Response as Success
        /// In turn, these are set in the response document
        ///     [RESPONSE_DETAILS] with value of [SUCCESS]
        ///     [RESPONSE]  Sets the parm as Success data of the response
        ///                  (Only string value is accepted)
        /// </summary>
        /// <param name="data1"> Success data 1 value</param>
        ///  /// <param name="data2"> Success data 2 value</param>
        public void SetStatusAsSuccess(string response, string data1, string data2)
        {
            this.SetStatusAsSuccess(response);
            this.writer.AddProperty(PrototypeTag.RESPONSE_DATA_1, data1);
            this.writer.AddProperty(PrototypeTag.RESPONSE_DATA_2, data2);
        }



        /// <summary>Sets the Response status as Failure.
        /// In turn, the Response XML will contain the following:
        ///     [RESPONSE_DETAILS] will have a value of [FAILURE]
        ///     [ERROR_CODE]       Error code received
        ///     [ERROR_MESSAGE]    Generic message indicating the failure
        ///     [ERROR_DETAILS]    Technical details received
        /// </summary>
        /// <param name="errorCode">        Error Code</param>
        /// <param name="errorMessage">     Error Message</param>
        /// <param name="technicalDetails"> Technical Details</param>
        public void SetStatusAsFailure(string errorCode, string errorMessage, string technicalDetails)
        {
            this.isSuccessStatus = false;
            // After any earlier status call the error details are dropped and only the in-memory
            // flag becomes false.
            if (!this.writer.IsPropertyExists(PrototypeTag.RESPONSE_DETAILS))
            {
                this.writer.AddProperty(PrototypeTag.RESPONSE_DETAILS, PrototypeConstants.FAILURE);
                this.writer.AddProperty(PrototypeTag.RESPONSE_ERROR_CODE, errorCode);
                this.writer.AddProperty(PrototypeTag.RESPONSE_ERROR_MESSAGE, errorMessage);
                this.writer.AddProperty(PrototypeTag.RESPONSE_ERROR_DETAILS, technicalDetails);
            }
        }

        /// <summary>
        /// Sets the general waring in the response document
        /// General warnings that do not cause the functionality to fail 
        /// but the data is being carried out differently builds up this.
        /// In turn, the response document would result with:
        /// 
        /// [WARNING_CODE]    Warning code for verification
        /// [WARNING_MESSAGE] Warning Message from the server
        /// </summary>
        /// <param name="warningCode">    Warning code passed</param>
        /// <param name="warningMessage"> Warning message passed</param>
        public void SetGeneralWarning(string warningCode, string warningMessage)
        {
            // Plain appends: a second warning throws, as its names are already set.
            this.writer.AddProperty(PrototypeTag.RESPONSE_WARNING_CODE, warningCode);
            this.writer.AddProperty(PrototypeTag.RESPONSE_WARNING_MESSAGE, warningMessage);
        }

        /// <summary>Returns the flag indicating the status</summary>
        /// <returns>Success status</returns>
        public bool IsSuccess()
        {
            // Reflects the last status call made, which may not be the status written into the
            // XML.
            bool retValue = this.isSuccessStatus;
            return retValue;
        }

        /// <summary>Retuns Response XML as string</summary>
        /// <returns>Response XML as string</returns>
        public string GetResponseXML()
        {
            // The result is the request XML plus every node added here, so readers find the
            // request tags and the response tags in one document.
            string retValue = this.writer.GetXMLString();
            return retValue;
        }
    }
}
