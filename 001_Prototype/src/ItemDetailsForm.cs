/*
 * Shows the details of one client update item and lets the user pick update options. The
 * constructor builds the designer controls and sets the default choices: automatic mode and
 * append. It then runs the load handler, stores the passed item values in the last* fields and
 * writes a multi-line summary into txtInfo. Last, it binds a hidden file picker to the table
 * returned by GetFileTable.
 */
using System;
using System.Windows.Forms;

internal sealed partial class ItemDetailsForm : Form
{
    /// <summary>
    /// These keep the constructor's arguments unchanged so they can be read after construction.
    /// </summary>
    string lastId, lastFileName, lastServerPath, lastVersion, lastDesc, lastRemark, lastUpdateDate;
    private System.Windows.Forms.Label lbInfo;
    private System.Windows.Forms.TextBox txtInfo;
    private System.Windows.Forms.Label lbMode;
    private System.Windows.Forms.RadioButton rbtnAuto;
    private System.Windows.Forms.RadioButton rbtnManual;
    private System.Windows.Forms.Label lbVersionDesc;
    private System.Windows.Forms.TextBox txtVersion;
    private System.Windows.Forms.Panel panel1;
    private System.Windows.Forms.Label lbChooseSql;
    private System.Windows.Forms.Panel panel2;
    private System.Windows.Forms.RadioButton rbtnAll;
    private System.Windows.Forms.RadioButton rbtnAppend;
    private System.Windows.Forms.RadioButton rbtnHistory;
    private System.Windows.Forms.Label lbIsCurrent;
    private System.Windows.Forms.Label lbUpdateDate;
    private System.Windows.Forms.Label lbFileName;
    private System.Windows.Forms.TextBox txtUpdateTime;
    private System.Windows.Forms.TextBox txtFileName;
    private System.Windows.Forms.TextBox txtNote;
    private System.Windows.Forms.TextBox txtServerPath;
    private System.Windows.Forms.Label lbNote;
    private System.Windows.Forms.Button btnOK;
    private System.Windows.Forms.Button btnCancel;
    private System.Windows.Forms.ComboBox cbbFindFile;
    private System.Windows.Forms.Label lbFindFile;
    private System.ComponentModel.IContainer components = null;

    public ItemDetailsForm(string Id, string FileName, string ServerPath, string Version, string Desc, string Remark, string UpdateDate)
    {
        InitializeComponent();
        this.Text = AppInfo.SysName + "　客户端更新";
        rbtnAuto.Checked = true;
        rbtnAppend.Checked = true;
        // This is called directly with a null sender and null args. It runs before the last*
        // fields are assigned, so the handler sees them as null.
        ItemDetailsForm_Load(null, null);
        lastId = Id;
        lastFileName = FileName;
        lastServerPath = ServerPath;
        lastVersion = Version;
        lastDesc = Desc;
        lastRemark = Remark;
        lastUpdateDate = UpdateDate;
        // Each line pairs a label, taken from StringTable or a literal, with one argument, and the
        // lines are joined by Environment.NewLine.
        txtInfo.Text = StringTable.Get(-20656750) + Id + Environment.NewLine
            + StringTable.Get(-20656754) + ServerPath + Environment.NewLine
            + StringTable.Get(-20656665) + Id + Environment.NewLine
            + "版本号: " + Version + Environment.NewLine
            + "发布状态: " + Desc + Environment.NewLine
            + "升级情况: " + Remark + Environment.NewLine
            + "升级日期: " + UpdateDate;
        // The picker starts hidden but is still filled below.
        lbFindFile.Visible = false; cbbFindFile.Visible = false;
        // This is set before DataSource so that each bound row is shown by its filename member.
        cbbFindFile.DisplayMember = "filename";
        cbbFindFile.DataSource = GetFileTable();
        // Selecting index 0 shows the first row, but if the table has no rows this assignment
        // throws ArgumentOutOfRangeException.
        cbbFindFile.SelectedIndex = 0;
    }

    /// <summary>
    /// components stays null when the designer adds no container-based components, hence the check.
    /// base.Dispose runs either way.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing && components != null)
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }
}
