using Prototype.Business.Model.Transport;

namespace Prototype.Business.Model.Transport
{
	/// <summary>
	/// Handle current Session
	/// </summary>
	public class ActiveSession
	{
		#region variables

		//Static instance of current login user
		private static ActiveSession  s_Instance;

		//Store current user session details
		private UserSessionInfo m_Session;

		//Store current user authentication information
		private UserAutherization m_UserRoleDet;

		#endregion
	
		#region constructor
		
		/// <summary>
		/// This is a singleton design pattern for ActiveSession
		/// Constroctor
		/// </summary>
		static ActiveSession()
		{
			// The static constructor runs before the type is first used, so Instance is set before
			// any caller reads it.
			Instance = new ActiveSession();
		}

		private  ActiveSession()
		{
			//Intialise object with default value
			Session = new UserSessionInfo(string.Empty,string.Empty,string.Empty,string.Empty, 
				string.Empty,string.Empty, false,string.Empty);
			UserRoleDet = new UserAutherization(null);
		}
		#endregion

		#region Property Methods
		/// <summary>
		/// Returns instance of session
		/// </summary>
		public static ActiveSession Instance	
		{
			get
			{
				return s_Instance;
			}
			// The setter is public, so any caller can replace the singleton or set it to null.
			set
			{
				s_Instance = value;
			}
		}
		
		/// <summary>
		/// Property for  user session
		/// </summary>
		public UserSessionInfo Session
		{
			get
			{
				return m_Session;
			}
			set
			{
				m_Session = value;
			}
		}
		
		/// <summary>
		/// Property to access user authentication
		/// </summary>
		public UserAutherization UserRoleDet
		{
			get
			{
				return m_UserRoleDet;
			}
			set
			{
				m_UserRoleDet = value;
			}
		}
		#endregion
		/// <summary>
		/// Clears current user session
		/// </summary>
		public void ClearSession()
		{
			Instance = null;
			// A fresh instance with the default empty session replaces the singleton. Existing
			// references to the old instance, this one included, keep the old session data.
			Instance = new ActiveSession();
		}
	}
}
