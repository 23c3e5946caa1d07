/*
 * Registers the add-in under the task ID LinkageCRUDDemo and stores its instance in Addin; Run
 * does no work and returns 0.
 */
using Bentley.MstnPlatformNET;
using System;

namespace LinkageCRUDDemo
{
	[AddIn(MdlTaskID = "LinkageCRUDDemo")]
	internal sealed class Program : AddIn
	{
		#region Static Fields and Constants

		public static Program Addin;

		#endregion
		#region Constructors

		private Program(System.IntPtr mdlDesc)
			: base(mdlDesc)
		{
			Addin = this;
		}

		#endregion
		#region Methods

		protected override int Run(string[] commandLine)
		{
			return 0;
		}

		#endregion
	}

}
