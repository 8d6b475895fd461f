using System;
using System.Windows.Forms;
using QualaTra.DataManipulation;

namespace QualaTra.ValmeDex.Metastock
{
    public partial class ExternalDatabaseSettingsForm : Form
    {
        private ExternalDatabaseSettings settings;

        public ExternalDatabaseSettingsForm(ExternalDatabaseSettings settings)
        {
            InitializeComponent();
            // settings must not be null. The form keeps a reference to the caller's object rather
            // than a copy.
            this.settings = settings;
            checkNewSymbols.Checked = settings.AddNewSymbols;
            checkEOD.Checked = settings.EnableEOD;
            checkIntraday.Checked = settings.EnableIntraday;
        }

        /// <summary>
        /// Performs the production of this forms cancel process.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
        }

        /// <summary>
        /// Performs the procedure of applying the checkbox settings selected to returnable results.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void btnOk_Click(object sender, EventArgs e)
        {
            // Values are written back to the shared settings object only on OK, so Cancel leaves
            // it unchanged.
            settings.AddNewSymbols = checkNewSymbols.Checked;
            settings.EnableEOD = checkEOD.Checked;
            settings.EnableIntraday = checkIntraday.Checked;
            DialogResult = DialogResult.OK;
        }
    }
}
