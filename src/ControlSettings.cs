/*
 * Edits the per-item settings of one DownloadItem. LoadData stores the item and copies its send
 * interval and chart flag into the controls. Each change handler then writes its control's state
 * straight back into item.Settings. A send interval of 0 means forced sending is off; a positive
 * one is kept in seconds but edited in minutes.
 */
namespace QualaTra.ValmeDex
{
  using System;
  using System.ComponentModel;
  using System.Windows.Forms;

  //! Objekt umożliwiający edycję ustawień dostępnych dla każdego z wpisów.
  public class ControlSettings : UserControl
  {
    //! Konstruktor domyślny.
    public ControlSettings()
    {
      InitializeComponent();
    }

    //! Ładuje dane dla bieżącego wpisu.
    public void LoadData(DownloadItem item)
    {
      // The item is stored before any control is touched, so the change events raised below pass
      // the null checks and write the loaded values back unchanged.
      m_item = item;

      m_checkRefreshCharts.Checked = !item.Settings.DoNotRefreshCharts;

      // Zero or a negative value counts as switched off.
      if(item.Settings.SendUpdatesEverySeconds > 0)
      {
        m_numSendIntervalMin.Enabled = true;
        // Seconds become minutes, e.g. 600 becomes 10 and 90 becomes 1.5; setting Value raises
        // ValueChanged, which writes back the same number of seconds.
        m_numSendIntervalMin.Value = (decimal)item.Settings.SendUpdatesEverySeconds / 60m;

        m_checkSendRealTime.Checked = true;
      }
      else
      {
        m_numSendIntervalMin.Enabled = false;
        m_checkSendRealTime.Checked = false;
      }
    }

    //! Zdarzenie wyzwalane przy naciśnięciu przycisku Wymuszaj przesyłanie co sekundę.
    private void OnCheckSendEverySecond_CheckedChanged(object sender, EventArgs e)
    {
      // Every handler returns early until LoadData has set m_item, so changes made before an item
      // is loaded are not stored anywhere.
      if(m_item == null)
        return;

      if(m_checkSendRealTime.Checked)
      {
        m_numSendIntervalMin.Enabled = true;
        // A fraction of a minute is kept, so 1.5 minutes is stored as 90 seconds.
        m_item.Settings.SendUpdatesEverySeconds = (int)Math.Round(m_numSendIntervalMin.Value * 60);
      }
      else
      {
        m_numSendIntervalMin.Enabled = false;
        m_item.Settings.SendUpdatesEverySeconds = 0;
      }
    }

    //! Zdarzenie wyzwalane przy zmianie wartości w kontrolce Sekund.
    private void OnNumSendEverySecond_ValueChanged(object sender, EventArgs e)
    {
      if(m_item == null)
        return;

      // This runs even when the check box is clear, though the field is disabled then. A value of
      // 0 stores 0 seconds, which LoadData later shows as sending switched off.
      m_item.Settings.SendUpdatesEverySeconds = (int)Math.Round(m_numSendIntervalMin.Value * 60);
    }

    //! Zdarzenie wyzwalane przy zmianie zaznaczenia kontrolki Odświeżaj interaktywne wykresy
    private void OnCheckRefreshCharts_CheckedChanged(object sender, EventArgs e)
    {
      if(m_item == null)
        return;

      m_item.Settings.DoNotRefreshCharts = !m_checkRefreshCharts.Checked;
    }

    #region Dispose & InitComponent
    
    //! Element wymagany dla projektanta.
    private IContainer components = null;

    //! Zwalnianie wszystkich używanych zasobów
    /*! 
      \param disposing true jeżeli uwalniać komponenty zarządzane, fałsz w p.p.
    */
    protected override void Dispose(bool disposing)
    {
      if(disposing && (components != null))
        components.Dispose();
      base.Dispose(disposing);
    }

    //! Metoda niezbędna dla projektanta. Nie należy modyfikować zawartości tej metody z edytorem kodu.
    private void InitializeComponent()
    {
      this.components = new System.ComponentModel.Container();
      this.m_checkSendRealTime = new System.Windows.Forms.CheckBox();
      this.m_numSendIntervalMin = new System.Windows.Forms.NumericUpDown();
      this.m_labelSecond = new System.Windows.Forms.Label();
      this.m_tooltip = new System.Windows.Forms.ToolTip(this.components);
      this.m_checkRefreshCharts = new System.Windows.Forms.CheckBox();
      ((System.ComponentModel.ISupportInitialize)(this.m_numSendIntervalMin)).BeginInit();
      this.SuspendLayout();
      // 
      // m_checkSendRealTime
      // 
      this.m_checkSendRealTime.AutoSize = true;
      this.m_checkSendRealTime.Location = new System.Drawing.Point(12, 13);
      this.m_checkSendRealTime.Name = "m_checkSendRealTime";
      this.m_checkSendRealTime.Size = new System.Drawing.Size(121, 17);
      this.m_checkSendRealTime.TabIndex = 20;
      this.m_checkSendRealTime.Text = "Wymuszaj przesyłanie";
      this.m_tooltip.SetToolTip(this.m_checkSendRealTime, "Przekazuje podgląd ceny do systemu AzMarket nawet jeżeli nie nastąpi do niego połą" +
              "czenie");
      this.m_checkSendRealTime.UseVisualStyleBackColor = true;
      this.m_checkSendRealTime.CheckedChanged += new System.EventHandler(this.OnCheckSendEverySecond_CheckedChanged);
      // 
      // m_numSendIntervalMin
      // 
      this.m_numSendIntervalMin.Location = new System.Drawing.Point(137, 11);
      this.m_numSendIntervalMin.Maximum = new decimal(new int[] {
            1000000,
            0,
            0,
            0});
      this.m_numSendIntervalMin.Name = "m_numSendIntervalMin";
      this.m_numSendIntervalMin.Size = new System.Drawing.Size(56, 20);
      this.m_numSendIntervalMin.TabIndex = 19;
      this.m_numSendIntervalMin.Value = new decimal(new int[] {
            10,
            0,
            0,
            0});
      this.m_numSendIntervalMin.ValueChanged += new System.EventHandler(this.OnNumSendEverySecond_ValueChanged);
      // 
      // m_labelSecond
      // 
      this.m_labelSecond.AutoSize = true;
      this.m_labelSecond.Location = new System.Drawing.Point(199, 14);
      this.m_labelSecond.Name = "m_labelSecond";
      this.m_labelSecond.Size = new System.Drawing.Size(49, 13);
      this.m_labelSecond.TabIndex = 21;
      this.m_labelSecond.Text = "co sekund";
      // 
      // m_tooltip
      // 
      this.m_tooltip.AutoPopDelay = 10000;
      this.m_tooltip.InitialDelay = 500;
      this.m_tooltip.ReshowDelay = 100;
      this.m_tooltip.ToolTipTitle = "Informacja";
      // 
      // m_checkRefreshCharts
      // 
      this.m_checkRefreshCharts.AutoSize = true;
      this.m_checkRefreshCharts.Location = new System.Drawing.Point(12, 45);
      this.m_checkRefreshCharts.Name = "m_checkRefreshCharts";
      this.m_checkRefreshCharts.Size = new System.Drawing.Size(168, 17);
      this.m_checkRefreshCharts.TabIndex = 22;
      this.m_checkRefreshCharts.Text = "Odświeżaj interaktywne wykresy";
      this.m_checkRefreshCharts.UseVisualStyleBackColor = true;
      this.m_checkRefreshCharts.CheckedChanged += new System.EventHandler(this.OnCheckRefreshCharts_CheckedChanged);
      // 
      // ControlSettings
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_checkRefreshCharts);
      this.Controls.Add(this.m_labelSecond);
      this.Controls.Add(this.m_checkSendRealTime);
      this.Controls.Add(this.m_numSendIntervalMin);
      this.Name = "ControlSettings";
      this.Size = new System.Drawing.Size(394, 161);
      ((System.ComponentModel.ISupportInitialize)(this.m_numSendIntervalMin)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion

    //! Bieżący element.
    /*! Ustalane na początku metody LoadData. */
    DownloadItem m_item;

    CheckBox m_checkSendRealTime;
    NumericUpDown m_numSendIntervalMin;
    Label m_labelSecond;
    ToolTip m_tooltip;
    CheckBox m_checkRefreshCharts;
  }
}
