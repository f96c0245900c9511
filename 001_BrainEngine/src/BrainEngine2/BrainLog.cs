/*
 * Turns an exception into text and passes it to BrainDebugger.Log; Write builds the text through
 * GetExceptionStack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using BrainEngine;
using Microsoft.Win32.SafeHandles;

namespace BrainEngine.BrainEngine2
{
	/// <summary>
	/// Brain Log Object
	/// </summary>
	public class BrainLog
	{
		#region Constructor

		public BrainLog()
		{
		}
		#endregion

		#region Get Exception Stack
		private string GetExceptionStack(Exception e)
		{
			StringBuilder str = new StringBuilder();
			str.Append(e.Message);
			// Follows the InnerException chain to its end, putting each message on its own line,
			// outermost first: an exception wrapping two others gives three lines.
			while (e.InnerException != null)
			{
				e = e.InnerException;
				str.Append(Environment.NewLine);
				str.Append(e.Message);
			}
			return str.ToString();
		}
		#endregion
		#region Write
		public void Write(Exception e)
		{
			BrainDebugger.Log(GetExceptionStack(e));
		}
		#endregion
		#region Email
		public static void Email()
		{
		}
		#endregion

		#region Object To List String
		
		private object MultithreadSafeObject = new object();
		#endregion
	}
}
