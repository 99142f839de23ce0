using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;

namespace Prototype.Business.Model.Lib
{
	/// <summary>
	/// Validates XML files based on DTDs or XMLSchemas
	/// </summary>
	public class XMLValidator
	{
		#region Properties and Variable
		/// <summary>
		/// Validation error
		/// </summary>
		public string validationError = string.Empty;
		private bool validXML = true;
		#endregion

		/// <summary>
		/// Constructor
		/// </summary> 
		public XMLValidator()
		{
		}

		/// <summary>
		///Validates the XML File 
		/// </summary>
		/// <param name="XMLFilePath">Location of the XML file</param>
		/// <returns> True if valid else false</returns>
		public bool ValidateXMLConfirmsToSchema(string XMLFilePath)
		{
			bool isSuccess = true;
			validationError = string.Empty;
			validXML = true;

			XmlValidatingReader vr = null;

			// Set up validation
			try
			{
				vr = new XmlValidatingReader(new XmlTextReader(XMLFilePath));
				vr.ValidationType = ValidationType.Schema;
				vr.ValidationEventHandler += new ValidationEventHandler(OnValidationEvent);

				// Read XML data
				while (vr.Read()) ;
				vr.Close();
				isSuccess = validXML;
			}
			catch (Exception )
			{
				isSuccess = false;
			}
			finally
			{
				if(vr != null)
				{
					vr.Close();
				}
			}

			return isSuccess;
		}

		/// <summary>
		/// Event Handler for Schema Validation
		/// </summary>
		/// <param name="sender">Event sender object</param>
		/// <param name="args">Event args</param>
		private void OnValidationEvent(object sender, ValidationEventArgs args)
		{
			string valError = args.Message + ",Line  " + 
				args.Exception.LineNumber.ToString() + ",Position  " + args.Exception.LinePosition.ToString() ;
			try 
			{
				validationError = validationError + valError + Environment.NewLine;
			} 
			catch {}
			validXML = false;
		}

		/// <summary>
		/// Validates the XML File 
		/// </summary>
		/// <param name="XMLFilePath">Location of the XML file</param>
		/// <returns> True if valid else false</returns>
		public bool ValidateXMLConfirmsToDTD(string XMLFilePath)
		{
			bool isSuccess = true;
			validationError = string.Empty;
			validXML = true;

			XmlValidatingReader vr = null;

			// Set up validation
			try
			{
				vr = new XmlValidatingReader(new XmlTextReader(XMLFilePath));
				vr.ValidationType = ValidationType.DTD;
				// This platform's readers resolve no external DTD unless given a resolver.
				vr.XmlResolver = new XmlUrlResolver();
				vr.ValidationEventHandler += new ValidationEventHandler(OnDTDValidationEvent);

				// Read XML data
				while (vr.Read());
			
				vr.Close();
				vr = null;
				isSuccess = validXML;
			}
			catch (Exception ex)    //We catch any exception if it happens
			{
				validationError = validationError + "\n>" + ex.ToString();
				isSuccess = false;
			}
			finally
			{
				if(vr != null)
				{
					try
					{
						vr.Close();
					}
					catch
					{}
				}
			}

			return isSuccess;
		}

	
		/// <summary>
		/// Event Handler for DTD Validation
		/// </summary>
		/// <param name="sender">Event sender object</param>
		/// <param name="args">Event args</param>
		private void OnDTDValidationEvent(Object sender, ValidationEventArgs args)
		{
			string valError = args.Message + ",Line  " + 
				args.Exception.LineNumber.ToString() + ",Position  " + args.Exception.LinePosition.ToString () ;
		
			try 
			{
				validationError = validationError + valError + Environment.NewLine;
			} 
			catch {}

			validXML = false;
		} // OnDTDValidationEvent
	}
}
