/*
 * Describes a download path script for the script editor and parser. It carries the script text
 * and its external assembly references. Through IScriptClass it reports a pre-declared variable,
 * the types scripts may use, and a name and description. The variable name and type list must stay
 * in step with URLScriptForm, which parses and runs these scripts.
 */
namespace QualaTra.ValmeDex
{
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
	using System.Drawing;
	using QualaTra.AzLanguage;
	using QualaTra.Sht.JScript;
	using QualaTra.Structs;

	[Serializable]
	public class URLScript : ABListItems, IScriptClass
	{
		private string formula;
		private ExternalDlls externalDlls;

		public URLScript( string formula, ExternalDlls externalDlls )
		{
			this.formula = formula;
			// A null reference list becomes an empty one, though the setter below can still store
			// null.
			this.externalDlls = externalDlls ?? new ExternalDlls();
		}

		public string Formula
		{
			get { return this.formula; }
			set { this.formula = value; }
		}

		public ExternalDlls ExternalDlls
		{
			get { return this.externalDlls; }
			set { this.externalDlls = value; }
		}

		#region IScriptClass Members

		public ExternalDlls GetExternalDlls()
		{
			// Replaces a null left by the setter before handing the list on.
			this.externalDlls = this.externalDlls ?? new ExternalDlls();
			return this.externalDlls;
		}

		public QualaTra.AzLanguage.PreInitializedVariables GetPreCode()
		{
			QualaTra.AzLanguage.PreInitializedVariables preCode = new QualaTra.AzLanguage.PreInitializedVariables();
			// The name pathDownload must match the key that URLScriptForm.Execute binds the
			// run-time URLScriptFunctions object to, and the name given in GetVariables.
			preCode.Add( "pathDownload", "URLScriptFunctions", string.Empty );
			return preCode;
		}

		public List<ScriptVariableDetails> GetVariables()
		{
			return new List<ScriptVariableDetails>() 
			{ 
				new ScriptVariableDetails( "pathDownload", Color.BlueViolet, typeof( URLScriptFunctions ), "Download path control.\nDeclare a variable (e.g. pathDownload) which will be used by SymbolDownload and SymbolFileExists functions. " +
					"This variable will be used to control the path by which QuantShare will follow to download a file.\n\npathDownload is declared by default. You can always freely change its name to what you think it fits best." ) 
			};
		}

		public string GetScriptDescription()
		{
			return "Code to retrieve symbol data from a user defined URL path." + Environment.NewLine +
				"Data path and Step 2 symbols processing path are separate." + Environment.NewLine +
				"The purpose here is to give a way for users to share their scripts without specifying any username or passwords." + Environment.NewLine +
				"Username and password can be set on the above tab of Data Path and Passwords.";
		}

		public string GetScriptName()
		{
			return "Download Path";
		}

		public List<Type> GetClasses()
		{
			// Same types, in the same order, as URLScriptForm.Parse registers with its parser.
			return new List<Type>() { typeof( URLScriptFunctions ), typeof( URLPath ), typeof( QuantShare.Scripting.Symbol ), typeof( QuantShare.Scripting.Net ), typeof( QuantShare.Scripting.HTMLElement ), typeof( QuantShare.Scripting.JsonData ), typeof( HTMLElement1 ) };
		}

		public override IAfterDownloadInformation GetAfterDownloadInformation()
		{
			return null;
		}
		#endregion
	}
}
