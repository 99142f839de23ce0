using System;

using log4net;
using log4net.Appender;
using log4net.Layout;
using System.IO;

namespace Prototype.Business.Model.Logger
{
	/// <summary>
	/// Class that implements audit log function using log4NET library
	/// </summary>
	public class AuditLogger
	{
		#region Properties and Variable

		private ILog iLog_p = null;

		#endregion 

		#region Contructor
		/// <summary>
		///This Constructor logs based on the  log file entries
		/// </summary>
		/// <param name="classDescription">Class description of the File</param>
		public AuditLogger(string classDescription)
		{
			// log4net returns the same logger for the same name, so instances built with one
			// classDescription share a logger.
			iLog_p = log4net.LogManager.GetLogger(classDescription);

		}
		#endregion

		#region Methods
		/// <summary>
		/// Enters and Error log Info Into log file
		/// </summary>
		/// <param name="module">Name of the Module</param>
		/// <param name="userName">Name of the User</param>
		/// <param name="message">Error log message  </param>
		public void Error(string module, string userName, string message)
		{
			//Set captured message into log4NET
			string messag =  "Module: "+module;
			messag += Environment.NewLine;
			// Produces "Module: <module>", a newline, the message, then two newlines, so entries
			// are separated by a blank line.
			messag = messag + message + Environment.NewLine + Environment.NewLine;
			//get log4NET log error
			iLog_p.Error(messag);
		}
		/// <summary>
		/// Enters and Debug log Info Into log file
		/// </summary>
		/// <param name="module">Name of the Module</param>
		/// <param name="userName">Name of the User</param>
		/// <param name="message">Error log message  </param>
		public void Debug(string module, string userName, string message)
		{
			//Set captured message into log4NET
			string messag =  "Module: "+module;
			messag += Environment.NewLine;
			messag = messag + message + Environment.NewLine + Environment.NewLine;
			//get log4NET log Debug
			iLog_p.Debug(messag);
		}

		/// <summary>
		/// Enters and Info log Into log file
		/// </summary>
		/// <param name="module">Name of the Module</param>
		/// <param name="userName">Name of the User</param>
		/// <param name="message">Error log message  </param>
		public void Info(string module, string userName, string message)
		{
			//Set captured message into log4NET
			string messag = userName + " used " + module;
			messag += Environment.NewLine;
			// Only Info puts userName into the text; its first line reads "<userName> used
			// <module>" instead of "Module: <module>".
			messag = messag + message + Environment.NewLine + Environment.NewLine;
			//get log4NET log info
			iLog_p.Info(messag);
		}
		/// <summary>
		/// Enters and Warning log Into log file
		/// </summary>
		/// <param name="module">Name of the Module</param>
		/// <param name="userName">Name of the User</param>
		/// <param name="message">Error log message  </param>
		public void Warning(string module, string userName, string message)
		{
			//Set captured message into log4NET
			string messag = "Module: " +module;
			messag += Environment.NewLine;
			messag = messag + message + Environment.NewLine + Environment.NewLine;
			//get log4NET Warning
			iLog_p.Warn(messag);
		}
		/// <summary>
		/// Configures log4NET from the given file
		/// </summary>
		/// <param name="log4JXML">Full Path of log4JXML file</param>
		public static void Configure(string log4JXML)
		{
			FileInfo log4NETFileInfo = new FileInfo(log4JXML);
			// Until log4net is configured it has no appenders, and calls on any logger produce no
			// output.
			log4net.Config.XmlConfigurator.Configure(log4NETFileInfo);
		}
		#endregion
    
	}
}
