using System;

namespace SelveVia.ScavAPI.Log
{
	/// <summary>
	/// The host's logger
	/// </summary>
	public interface ILogMessageEvent
	{
		void LogMessage(string sMessage);
	}

	/// <summary>
	/// Implemented by a plug-in's log class, which the host hands its logger to
	/// </summary>
	public interface ILogCallback
	{
		void SetLogger(ILogMessageEvent logMessageEvent);
	}

	/// <summary>
	/// Keeps the host's logger and lets plug-in code write through it
	/// </summary>
	public class PluginLogBase : ILogCallback
	{
		private static ILogMessageEvent s_Logger = null;

		public PluginLogBase()
		{
		}

		public void SetLogger(ILogMessageEvent logMessageEvent)
		{
			s_Logger = logMessageEvent;
		}

		/// <summary>
		/// Writes a message to the host's logger, if one was set
		/// </summary>
		public static void Write(string sMessage)
		{
			if(s_Logger != null)
				s_Logger.LogMessage(sMessage);
		}
	}
}
