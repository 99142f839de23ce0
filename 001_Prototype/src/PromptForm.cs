/*
 * Asks the user how to proceed with a numbering-rule setting. The constructor shows the message
 * and stores the number rule values in the last* fields. It then resolves the option key through
 * OptionResolver and leaves Continue enabled only when the resolved text matches one StringTable
 * entry.
 */
using System.Windows.Forms;
using Prototype.Business.Model.Lib;

internal sealed partial class PromptForm : Form
{
    string lastIdNumber, lastIssueNumber,
        lastStartValue, lastEndValue,
        lastNumType, lastOptionKey, lastNumOfDigits;
    private System.Windows.Forms.Label lbMessage;
    private System.Windows.Forms.GroupBox groupBox1;
    private System.Windows.Forms.GroupBox groupBox2;
    private System.Windows.Forms.Label lbHint;
    private System.Windows.Forms.Button btnYes;
    private System.Windows.Forms.Button btnContinue;
    private System.Windows.Forms.Button btnCancel;
    private System.ComponentModel.IContainer components = null;

    public PromptForm(string Message, string IDNumber, string IssueNumber, string StartValue, string EndValue, string NumberType, string OptionKey, string NumOfDigits)
    {
        InitializeComponent();
        lbMessage.Text = Message;
        this.Text = AppInfo.SysName + "　编号规则设置";
        lastIdNumber = IDNumber;
        lastIssueNumber = IssueNumber;
        lastStartValue = StartValue;
        lastEndValue = EndValue;
        lastNumType = NumberType;
        lastOptionKey = OptionKey;
        lastNumOfDigits = NumOfDigits;
        // The resolver reads lastOptionKey, so the fields must be assigned before this line.
        OptionResolver resolver = new OptionResolver(this, lastOptionKey);
        bool added = false;
        string result = resolver.Resolve(this, out added);
        // The comparison goes through TextOption.TextEquals rather than ==, and any non-matching
        // result disables Continue.
        if (!TextOption.TextEquals(result, StringTable.Get(-20657456)))
        {
            btnContinue.Enabled = false;
        }
    }

    /// <summary>
    /// Designer components are freed only on explicit disposal, not when called from a finalizer.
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
