using Vector.CANalyzer.SupportProvider.Properties;
using System.Windows.Forms;
using System.ComponentModel;
namespace Vector.CANalyzer.SupportProvider
{
    partial class AssertionDialog
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }

      base.Dispose(disposing);
    }

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      ComponentResourceManager resources = new ComponentResourceManager(typeof(AssertionDialog));
      this.mBtnSupport = new System.Windows.Forms.Button();
      this.mBtnClose = new System.Windows.Forms.Button();
      this.mBorderPanel = new System.Windows.Forms.Panel();
      this.mLinkLabelOnlineAssistant = new System.Windows.Forms.LinkLabel();
      this.mPicError = new System.Windows.Forms.PictureBox();
      this.mLblPleaseText1 = new System.Windows.Forms.Label();
      this.mLblExcuseText = new System.Windows.Forms.Label();
      this.mLblVersion = new System.Windows.Forms.Label();
      this.mBorderPanel.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mPicError)).BeginInit();
      this.SuspendLayout();
      // 
      // mBtnSupport
      // 
      resources.ApplyResources(this.mBtnSupport, "mBtnSupport");
      this.mBtnSupport.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.mBtnSupport.Name = "mBtnSupport";
      this.mBtnSupport.UseVisualStyleBackColor = true;
      // 
      // mBtnClose
      // 
      resources.ApplyResources(this.mBtnClose, "mBtnClose");
      this.mBtnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.mBtnClose.Name = "mBtnClose";
      this.mBtnClose.UseVisualStyleBackColor = true;
      // 
      // mBorderPanel
      // 
      this.mBorderPanel.BackColor = System.Drawing.Color.White;
      this.mBorderPanel.Controls.Add(this.mLinkLabelOnlineAssistant);
      this.mBorderPanel.Controls.Add(this.mPicError);
      this.mBorderPanel.Controls.Add(this.mLblPleaseText1);
      this.mBorderPanel.Controls.Add(this.mLblExcuseText);
      this.mBorderPanel.Controls.Add(this.mLblVersion);
      resources.ApplyResources(this.mBorderPanel, "mBorderPanel");
      this.mBorderPanel.Name = "mBorderPanel";
      this.mBorderPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.mBorderPanel_Paint);
      // 
      // mLinkLabelOnlineAssistant
      // 
      resources.ApplyResources(this.mLinkLabelOnlineAssistant, "mLinkLabelOnlineAssistant");
      this.mLinkLabelOnlineAssistant.Name = "mLinkLabelOnlineAssistant";
      this.mLinkLabelOnlineAssistant.TabStop = true;
      this.mLinkLabelOnlineAssistant.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.mLinkLabelOnlineAssistant_LinkClicked);
      // 
      // mPicError
      // 
      this.mPicError.Image = Vector.CANalyzer.SupportProvider.Properties.Resources.error;
      resources.ApplyResources(this.mPicError, "mPicError");
      this.mPicError.Name = "mPicError";
      this.mPicError.TabStop = false;
      // 
      // mLblPleaseText1
      // 
      resources.ApplyResources(this.mLblPleaseText1, "mLblPleaseText1");
      this.mLblPleaseText1.Name = "mLblPleaseText1";
      // 
      // mLblExcuseText
      // 
      resources.ApplyResources(this.mLblExcuseText, "mLblExcuseText");
      this.mLblExcuseText.Name = "mLblExcuseText";
      // 
      // mLblVersion
      // 
      resources.ApplyResources(this.mLblVersion, "mLblVersion");
      this.mLblVersion.Name = "mLblVersion";
      // 
      // AssertionDialog
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.mBorderPanel);
      this.Controls.Add(this.mBtnClose);
      this.Controls.Add(this.mBtnSupport);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
      this.MaximizeBox = false;
      this.MinimizeBox = false;
      this.Name = "AssertionDialog";
      this.ShowIcon = false;
      this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
      this.mBorderPanel.ResumeLayout(false);
      this.mBorderPanel.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.mPicError)).EndInit();
      this.ResumeLayout(false);

      }
      #endregion

    private Button mBtnSupport;
    private Button mBtnClose;
    private Panel mBorderPanel;
    private Label mLblPleaseText1;
    private Label mLblExcuseText;
    private Label mLblVersion;
    private PictureBox mPicError;
    private LinkLabel mLinkLabelOnlineAssistant;

  }
}
