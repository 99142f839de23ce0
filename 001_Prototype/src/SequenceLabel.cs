/*
 * Wraps a single sequence name for display, raising PropertyChanged whenever SeqName is set so a
 * bound label updates.
 */
using System.ComponentModel;
using Prototype.Model;
using Prototype.Business.Model.Lib;

// -----------------------------------------------------
//! We use this object to display a sequence name
// -----------------------------------------------------
public sealed class SequenceLabel : INotifyPropertyChanged
{
    #region Constructor
    //----------------------------------------------------
    // Description: Creates an object with initialized data
    //----------------------------------------------------
    public SequenceLabel(string item)
    {
        // Only name
        this.SeqName = item;
    }
    #endregion Constructor
    #region Events
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Fires only when a handler is attached, so the name set in the constructor notifies nobody.
    /// </summary>
    private void OnPropertyChanged(string inString)
    {
        if (PropertyChanged != null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(inString));
        }
    }
    #endregion
    #region Properties
    private string seqName;
    public string SeqName
    {
        get { return seqName; }
        set
        {
            // The event is raised even when the new name equals the old one, because the setter
            // does not compare values.
            seqName = value;
            OnPropertyChanged("SeqName");
        }
    }
    #endregion Properties
}
