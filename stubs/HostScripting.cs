// Stand-in for the host program's script engine, script editor and scripting types. The engine
// hands on to Jint (a JavaScript interpreter); the editor is a plain text box.
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Acornima.Ast;
using Jint;
using QualaTra.Structs;

namespace QualaTra.AzLanguage
{
    /// <summary>Variables declared before a script runs: name, type name, initial text.</summary>
    public partial class PreInitializedVariables
    {
        public readonly List<string[]> Variables = new List<string[]>();

        public void Add(string name, string typeName, string value)
        {
            Variables.Add(new string[] { name, typeName, value });
        }
    }
}

namespace QualaTra.Structs
{
    /// <summary>The host's script engine: parses a script once and runs it with given values.</summary>
    public partial class SimpleJScriptParser
    {
        private readonly List<Type> types = new List<Type>();
        private readonly Dictionary<string, object> data = new Dictionary<string, object>();
        private Prepared<Script>? script;
        private Engine engine;

        public SimpleJScriptParser()
        {
            ErrorInfo = string.Empty;
        }

        public string ErrorInfo { get; private set; }

        public void AddType(Type type)
        {
            types.Add(type);
        }

        public void Parse(QualaTra.AzLanguage.PreInitializedVariables preCode, ExternalDlls dlls, string text)
        {
            script = null;
            try
            {
                script = Engine.PrepareScript(text ?? string.Empty);
                ErrorInfo = string.Empty;
            }
            catch (Exception e)
            {
                ErrorInfo = e.Message;
            }
        }

        public bool IsParsed()
        {
            return script.HasValue;
        }

        public void InitData(Dictionary<string, object> values)
        {
            data.Clear();
            foreach (KeyValuePair<string, object> pair in values)
                data.Add(pair.Key, pair.Value);
        }

        /// <summary>Runs the script; "" on success, else the error.</summary>
        public string Execute(int timeoutMilliseconds)
        {
            try
            {
                engine = new Engine(options => options.TimeoutInterval(TimeSpan.FromMilliseconds(timeoutMilliseconds)));
                foreach (Type type in types)
                    engine.SetValue(type.Name, Jint.Runtime.Interop.TypeReference.CreateTypeReference(engine, type));
                foreach (KeyValuePair<string, object> pair in data)
                    engine.SetValue(pair.Key, pair.Value);
                engine.Execute(script.Value);
                return string.Empty;
            }
            catch (Exception e)
            {
                return e.Message;
            }
        }

        public object GetValue(string name)
        {
            return engine == null ? null : engine.GetValue(name).ToObject();
        }
    }
}

namespace QualaTra.Sht.JScript
{
    /// <summary>The host's script editor: a text box that checks its script as it changes.</summary>
    public partial class ControlNetScript : UserControl
    {
        private readonly TextBox box = new TextBox();
        private SimpleJScriptParser parser;
        private IScriptClass scriptClass;
        private readonly Label status = new Label();

        public event ReferencesChangedEventHandler EventReferencesChanged;

        public ControlNetScript()
        {
            box.Multiline = true;
            box.ScrollBars = ScrollBars.Both;
            box.Dock = DockStyle.Fill;
            box.TextChanged += (s, e) => ExecuteOnTextChanged();
            status.Dock = DockStyle.Bottom;
            Controls.Add(box);
            Controls.Add(status);
        }

        public override string Text
        {
            get { return box.Text; }
            set { box.Text = value; }
        }

        public void InitParser(SimpleJScriptParser parser, IScriptClass scriptClass)
        {
            this.parser = parser;
            this.scriptClass = scriptClass;
            ExecuteOnTextChanged();
        }

        public void ExecuteOnTextChanged()
        {
            if (parser == null)
                return;
            parser.Parse(scriptClass.GetPreCode(), scriptClass.GetExternalDlls(), box.Text);
            status.Text = parser.ErrorInfo;
            if (EventReferencesChanged != null)
                EventReferencesChanged(this, new ReferencesChangedEventArgs(scriptClass.GetExternalDlls()));
        }
    }

    public partial class ReferencesChangedEventArgs : EventArgs
    {
        public ReferencesChangedEventArgs(ExternalDlls externalDlls)
        {
            ExternalDlls = externalDlls;
        }

        public ExternalDlls ExternalDlls { get; private set; }
    }

    public delegate void ReferencesChangedEventHandler(object sender, ReferencesChangedEventArgs e);
}

namespace QuantShare.Scripting
{
    /// <summary>Describes a member to the script editor.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class JScriptFieldDescriptionAttribute : Attribute
    {
        public JScriptFieldDescriptionAttribute(string description)
            : this(description, new string[0])
        {
        }

        public JScriptFieldDescriptionAttribute(string description, string parameter)
            : this(description, new string[] { parameter })
        {
        }

        public JScriptFieldDescriptionAttribute(string description, string[] parameters)
        {
            Description = description;
            Parameters = parameters;
        }

        public string Description { get; private set; }
        public string[] Parameters { get; private set; }
    }

    /// <summary>Script errors the host shows to the user.</summary>
    public static class ErrorsLog
    {
        public static readonly List<string> Errors = new List<string>();

        public static void AddError(string source, string message)
        {
            lock (Errors)
                Errors.Add(source + ": " + message);
        }
    }

    /// <summary>Script helpers the host offers; the plug-in only registers them.</summary>
    public class Symbol { }

    public class Net { }

    public class HTMLElement { }

    public class JsonData { }
}
