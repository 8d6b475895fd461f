using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using QualaTra.DataManipulation;
using System.IO;
using QualaTra.Structs;

namespace QualaTra.ValmeDex.Metastock
{
    public partial class ExternalDatabaseForm : Form
    {
        /// <summary>
        /// The selection this dialog returns. It is null when neither type is chosen.
        /// </summary>
        private MyExternalDatabase results;
        private Dictionary<string, IExternalDatabase> plugs = new Dictionary<string, IExternalDatabase>();
        public ExternalDatabaseForm()
        {
            InitializeComponent();
            // Plugs must be loaded before the checkboxes are set below. Checking radAscii looks up
            // the loaded plug in plugs.
            AddPlugs();
            results = ExternalDatabase.Database;
            if (results != null && results.Database != null)
            {
                if (results.Database.GetName() == "Metastock")
                {
                    // Setting Checked raises radMetastock_CheckedChanged, which replaces results
                    // with the saved settings for "Metastock" or with a new instance.
                    radMetastock.Checked = true;
                    btnMetastockSettings.Visible = true;
                }
                else if (results.Database.GetName() == "Metastock Data File Folder")
                {
                    radAscii.Checked = true;
                    btnAscii.Visible = true;
                }
            }
        }

        public MyExternalDatabase Database
        {
            get
            {
                return results;
            }
        }
        /// <summary>
        /// Performs the adding of all Metastock Plugs to the selction list for databases.
        /// </summary>
        private void AddPlugs()
        {
            // Loads the file "plugs" from the startup folder as an assembly. Only a type named
            // "Metastock Data File Folder" is kept, and finding it makes the folder option
            // visible. Any load error is logged, and the form opens without that option.
            try
            {
                String path = Application.StartupPath + "\\plugs";
                if (File.Exists(path))
                {
                    Assembly assembly = Assembly.LoadFile(path);
                    if (assembly != null)
                    {
                        foreach (var t in assembly.GetTypes())
                        {
                            if (typeof(IExternalDatabase).IsAssignableFrom(t))
                            {
                                // Activator.CreateInstance needs a public parameterless
                                // constructor on the plug type.
                                IExternalDatabase ext = (IExternalDatabase)Activator.CreateInstance(t);
                                if (ext.GetName() == "Metastock Data File Folder")
                                {
                                    radAscii.Visible = true;
                                    btnAscii.Visible = true;
                                    if (!plugs.ContainsKey(ext.GetName()))
                                    {
                                        plugs.Add(ext.GetName(), ext);
                                    }
                                }

                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                General.WriteLine(LogType.File, LogLevel.Fatal, ex.ToString());
            }

        }

        /// <summary>
        /// Performs the discarding of this instance of the MetastockForm.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Performs the producing of the Metastock Database based on what window options the user has selected. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {

            // Both options are checkboxes, so both can be checked at once. In that case the
            // Metastock branch takes precedence.
            if (radMetastock.Checked)
            {
                if (results != null)
                {
                    // Stores the database settings.
                    Dictionary<String, MyExternalDatabase> res = (Dictionary<string, MyExternalDatabase>)TickerManagement.DeserializeManager("ExternalDatabase", "RealTime settings", true, false);
                    // Saved settings are a dictionary keyed by database name. An existing entry
                    // for the name is overwritten, and otherwise a new one is added.
                    if (res == null)
                    {
                        res = new Dictionary<string, MyExternalDatabase>();
                    }
                    String name = results.Database.GetName();
                    if (res.ContainsKey(name))
                    {
                        res[name] = results;
                    }
                    else
                    {
                        res.Add(name, results);
                    }
                    TickerManagement.SerializeManager(res, "ExternalDatabase", "RealTime settings", true, false);
                }
                this.DialogResult = DialogResult.OK;
            }
            else if (radAscii.Checked == true)
            {
                this.DialogResult = DialogResult.OK;
            }
            else
            {
                // A null result tells the caller that no external database was chosen.
                results = null;
                this.DialogResult = DialogResult.OK;
            }
        }

        /// <summary>
        /// Performs the process of displaying the settings form for the Metastock Database.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnSettings_Click(object sender, EventArgs e)
        {
            if (results != null && results.Database != null)
            {
                if (results.Database.DisplaySettingsControl())
                {
                    // The settings form edits results.Settings in place. For the Metastock option,
                    // the change is saved only when OK is pressed on this form.
                    using (ExternalDatabaseSettingsForm form = new ExternalDatabaseSettingsForm(results.Settings))
                    {
                        form.ShowDialog();
                    }
                }
            }
        }

        /// <summary>
        /// Performs the process when one of the Metastock database type radio buttons
        /// has been selected.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radMetastock_CheckedChanged(object sender, EventArgs e)
        {
            btnMetastockSettings.Visible = radMetastock.Checked;
            if (radMetastock.Checked)
            {
                MetastockPlug metastock = new MetastockPlug();
                // This local variable shadows the results field, so the field is assigned through
                // this.results.
                Dictionary<String, MyExternalDatabase> results = (Dictionary<string, MyExternalDatabase>)TickerManagement.DeserializeManager("ExternalDatabase", "RealTime settings", true, false);
                if (results != null && results.ContainsKey(metastock.GetName()))
                {
                    this.results = results[metastock.GetName()];
                }
                else
                {
                    this.results = new MyExternalDatabase(new MetastockPlug());
                }
            }
        }

        /// <summary>
        /// Performs the process of turning visible the settings button for the Ascii database type.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radAscii_CheckedChanged(object sender, EventArgs e)
        {
            btnAscii.Visible = radAscii.Checked;
            if (radAscii.Checked)
            {
                IExternalDatabase plug = null;
                // If the plug failed to load, results keeps its previous value; a folder database
                // that is already chosen keeps its settings.
                if (plugs.TryGetValue("Metastock Data File Folder", out plug)
                    && (results == null || results.Database == null || results.Database.GetName() != plug.GetName()))
                {
                    results = new MyExternalDatabase(plug);
                }
            }
        }

        /// <summary>
        /// Process the production of the Ascii external database form settings.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnAscii_Click(object sender, EventArgs e)
        {
            if (results != null && results.Database != null)
            {
                if (results.Database.DisplaySettingsControl())
                {
                    using (ExternalDatabaseSettingsForm form = new ExternalDatabaseSettingsForm(results.Settings))
                    {
                        form.ShowDialog();
                    }
                }
            }
        }
    }
}
