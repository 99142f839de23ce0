/*
 * Wraps XML-loaded sequence data for data binding. SequenceGroup holds a group's id, name,
 * description and key, and StepRecord holds one step's times, status, notes, flags and step
 * counts. Both classes are built either from attributes of an XmlNode or from plain values.
 * StepRecord works out its running-step count and its status text once all attributes are read.
 * StepRecord.CopyFrom copies another record, rebuilds the status from the copied values and then
 * raises change notifications for the bound properties in one batch.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Prototype.Business.Model.Lib;

#region SequenceGroup
/// <summary>
/// Sequence group bound to the UI; only GroupName and Description raise PropertyChanged, while Id
/// and Key are plain get/set pairs that notify nobody.
/// </summary>
public sealed class SequenceGroup : INotifyPropertyChanged
{
    #region NotifyChanges
    /// <summary>
    /// Raises PropertyChanged only when a handler is attached, so setting a property before any
    /// binding exists is a no-op for notification.
    /// </summary>
    void NotifyChanges(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    string _Id = null;
    public string GetId() { return _Id; }
    public void SetId(string value) { _Id = value; }
    string _GroupName = null;
    public string GroupName
    {
        get { return _GroupName; }
        set
        {
            _GroupName = value;
            NotifyChanges(StringTable.aip(-20674386));
        }
    }
    string _Desc = null;
    public string Description
    {
        get { return _Desc; }
        set
        {
            _Desc = value;
            NotifyChanges(StringTable.aip(-20683978));
        }
    }
    string _Key = null;
    public string GetKey() { return _Key; }
    public void SetKey(string value) { _Key = value; }
    /// <summary>
    /// Reads id, name and description from three attributes of the node; the key is not set by
    /// either constructor and stays null until SetKey is called.
    /// </summary>
    public SequenceGroup(XmlNode n)
    {
        SetId(XMLQuery.GetAttribute(n, StringTable.aip(-20644030)));
        GroupName = XMLQuery.GetAttribute(n, StringTable.aip(-20675344));
        Description = XMLQuery.GetAttribute(n, StringTable.aip(-20675353));
    }
    public SequenceGroup(string id, string name, string desc)
    {
        SetId(id);
        GroupName = name;
        Description = desc;
    }
}
#endregion
#region StepRecord - Sequence Steps
/// <summary>
/// One sequence step loaded from XML. Apart from the batch in CopyFrom, no setter here raises
/// PropertyChanged, so changes made through single setters reach bound views only if something
/// notifies for them.
/// </summary>
public sealed class StepRecord : INotifyPropertyChanged
{
    #region NotifyChanges
    void NotifyChanges(string propertyName)
    {
        if (PropertyChanged != null)
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;
    #endregion

    string _StartText = null;
    public string GetStartText() { return _StartText; }
    public void SetStartText(string value) { _StartText = value; }
    string _EndText = null;
    public string GetEndText() { return _EndText; }
    public void SetEndText(string value) { _EndText = value; }
    string _DurationText = null;
    public string GetDurationText() { return _DurationText; }
    public void SetDurationText(string value) { _DurationText = value; }

    /// <summary>
    /// Integer parsed from text in the constructor and copied by CopyFrom.
    /// </summary>
    int _Counter = 0;
    public int Counter { get { return _Counter; } set { _Counter = value; } }
    DateTime? _StartTS = null;
    public DateTime? StartTS { get { return _StartTS; } set { _StartTS = value; } }
    DateTime? _LocalEndTime = null;
    public DateTime? GetLocalEndTime() { return _LocalEndTime; }
    public void SetLocalEndTime(DateTime? value) { _LocalEndTime = value; }

    string _TimeTaken = null;
    public string TimeTaken { get { return _TimeTaken; } set { _TimeTaken = value; } }

    string _Status = null;
    public string StatusText { get { return _Status; } set { _Status = value; } }

    string _Notes = null;
    public string Notes { get { return _Notes; } set { _Notes = value; } }

    bool _IsStarted = false;
    public bool GetIsStarted() { return _IsStarted; }
    public void SetIsStarted(bool value) { _IsStarted = value; }

    bool _IsComplete = false;
    public bool GetIsComplete() { return _IsComplete; }
    public void SetIsComplete(bool value) { _IsComplete = value; }

    string _Label = null;
    public string GetLabel() { return _Label; }
    public void SetLabel(string value) { _Label = value; }

    string _Category = null;
    public string GetCategory() { return _Category; }
    public void SetCategory(string value) { _Category = value; }

    string _Summary = null;
    public string GetSummary() { return _Summary; }
    public void SetSummary(string value) { _Summary = value; }

    int _TotalSteps = 0;
    public int GetTotalSteps() { return _TotalSteps; }
    public void SetTotalSteps(int value) { _TotalSteps = value; }

    int _CompletedSteps = 0;
    public int GetCompletedSteps() { return _CompletedSteps; }
    public void SetCompletedSteps(int value) { _CompletedSteps = value; }

    int _FailedSteps = 0;
    public int GetFailedSteps() { return _FailedSteps; }
    public void SetFailedSteps(int value) { _FailedSteps = value; }

    int _SkippedSteps = 0;
    public int GetSkippedSteps() { return _SkippedSteps; }
    public void SetSkippedSteps(int value) { _SkippedSteps = value; }

    int _PendingSteps = 0;
    public int GetPendingSteps() { return _PendingSteps; }
    public void SetPendingSteps(int value) { _PendingSteps = value; }

    /// <summary>
    /// Derived value, not read from XML in the constructor: total minus completed and failed, see
    /// the constructor.
    /// </summary>
    int _RunningSteps = 0;
    public int GetRunningSteps() { return _RunningSteps; }
    public void SetRunningSteps(int value) { _RunningSteps = value; }

    DateTime? _EndTimestamp = null;
    public DateTime? GetEndTimestamp() { return _EndTimestamp; }
    public void SetEndTimestamp(DateTime? value) { _EndTimestamp = value; }

    public string CreatedBy { get { return _createdby; } set { _createdby = value; } }
    string _createdby = null;

    string _OwnerNote = null;
    public string GetOwnerNote() { return _OwnerNote; }
    public void SetOwnerNote(string value) { _OwnerNote = value; }

    string _StatusNote = null;
    public string GetStatusNote() { return _StatusNote; }
    public void SetStatusNote(string value) { _StatusNote = value; }

    bool _IsArchived = false;
    public bool GetIsArchived() { return _IsArchived; }
    public void SetIsArchived(bool value) { _IsArchived = value; }

    /// <summary>
    /// Reads every field from attributes of the node. The constructor ends with StatusCond, which
    /// needs the started and complete flags, the counts, the owner note, the end timestamp and the
    /// raw status text all set first, so new attribute reads belong above that call.
    /// </summary>
    public StepRecord(XmlNode n)
    {
        SetStartText(XMLQuery.GetAttribute(n, StringTable.aip(-20707324)));
        SetEndText(XMLQuery.GetAttribute(n, StringTable.aip(-20645538)));
        SetDurationText(XMLQuery.GetAttribute(n, StringTable.aip(-20670794)));

        // Raw timestamp strings are kept locally and parsed below only when present.
        string starts = XMLQuery.GetAttribute(n, StringTable.aip(-20707317));
        string ends = XMLQuery.GetAttribute(n, StringTable.aip(-20707206));
        string result = XMLQuery.GetAttribute(n, StringTable.aip(-20707217));

        SetIsArchived(TextOption.GetBoolFromString(XMLQuery.GetAttribute(n, StringTable.aip(-20677649))));

        // Explicit reset so that an empty or missing timestamp attribute leaves each DateTime?
        // null rather than a default date.
        StartTS = null;
        SetLocalEndTime(null);
        SetEndTimestamp(null);

        if (!TextOption.IsEmpty(starts))
            StartTS = TextOption.ParseTimeStampFromStringToLocalDS(starts);

        if (!TextOption.IsEmpty(ends))
            SetLocalEndTime(TextOption.ParseTimeStampFromStringToLocalDS(ends));

        if (!TextOption.IsEmpty(result))
            SetEndTimestamp(TextOption.ParseTimeStampFromStringToLocalDS(result));

        TimeTaken = XMLQuery.GetAttribute(n, StringTable.aip(-20707239));
        StatusText = XMLQuery.GetAttribute(n, StringTable.aip(-20646503));
        Notes = XMLQuery.GetAttribute(n, StringTable.aip(-20667074));
        SetLabel(XMLQuery.GetAttribute(n, StringTable.aip(-20691248)));

        SetIsStarted(TextOption.GetBoolFromString(XMLQuery.GetAttribute(n, StringTable.aip(-20707254))));
        SetIsComplete(TextOption.GetBoolFromString(XMLQuery.GetAttribute(n, StringTable.aip(-20707142))));

        SetCategory(XMLQuery.GetAttribute(n, StringTable.aip(-20707160)));
        SetSummary(XMLQuery.GetAttribute(n, StringTable.aip(-20707174)));

        // Counts are converted with TextOption.GetIntFromText; the pending and skipped counts are
        // stored but play no part in the running count.
        SetTotalSteps(TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20707191))));
        SetCompletedSteps(TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20707097))));
        SetFailedSteps(TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20707112))));
        SetPendingSteps(TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20707019))));
        SetSkippedSteps(TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20707038))));
        // Running steps = total - (completed + failed); for example 10 total, 6 completed and 1
        // failed give 3. Pending and skipped are not subtracted, and nothing limits the result, so
        // 5 total with 4 completed and 3 failed gives -2.
        SetRunningSteps(GetTotalSteps() - (GetCompletedSteps() + GetFailedSteps()));

        CreatedBy = XMLQuery.GetAttribute(n, StringTable.aip(-20677723));
        SetOwnerNote(XMLQuery.GetAttribute(n, StringTable.aip(-20707041)));
        Counter = TextOption.GetIntFromText(XMLQuery.GetAttribute(n, StringTable.aip(-20682716)));

        StatusCond();
    }

    /// <summary>
    /// Rewrites StatusText from the flags. When started, one of two fixed texts is chosen by
    /// whether the lowercased status holds a given substring. When not started but complete, a
    /// third fixed text is used. Otherwise, if the status holds another substring, it becomes a
    /// text built from the completed and total counts (6 of 10 puts "6" and "10" into it); in any
    /// other case the loaded status is kept.
    /// </summary>
    void StatusCond()
    {
        if (GetIsStarted())
        {
            if (StatusText.ToLower().Contains(StringTable.aip(-20707063)))
                StatusText = StringTable.aip(-20706950);
            else
                StatusText = StringTable.aip(-20706965);
        }
        else
        {
            // The started check comes first, so a record flagged both started and complete takes
            // the started branch.
            if (GetIsComplete())
                StatusText = StringTable.aip(-20706981);
            else
                if (StatusText.ToLower().Contains(StringTable.aip(-20706999)))
                StatusText = StringTable.aip(-20706888) + GetCompletedSteps().ToString() + StringTable.aip(-20655259) + GetTotalSteps().ToString() + StringTable.aip(-20645799);
        }

        // StatusNote joins the owner note with the end timestamp; Nullable<DateTime>.ToString
        // returns an empty string when no timestamp is set.
        SetStatusNote(StringTable.aip(-20706924) + GetOwnerNote() + StringTable.aip(-20706938) + GetEndTimestamp().ToString());
    }

    /// <summary>
    /// Copies the other step's fields into this one, then re-derives the status and notifies
    /// bindings. The end timestamp, owner note, archived flag and status note are not taken from
    /// the other step, so StatusCond builds the note from this record's own owner note and end
    /// timestamp.
    /// </summary>
    public void CopyFrom(StepRecord step)
    {
        this.SetStartText(step.GetStartText());
        this.SetEndText(step.GetEndText());
        this.SetDurationText(step.GetDurationText());
        this.StartTS = step.StartTS;
        this.SetLocalEndTime(step.GetLocalEndTime());

        this.TimeTaken = step.TimeTaken;
        this.Notes = step.Notes;
        this.SetLabel(step.GetLabel());

        this.SetIsComplete(step.GetIsComplete());
        this.SetIsStarted(step.GetIsStarted());

        // The copied status is the other step's already rewritten text, and StatusCond below may
        // rewrite it a second time.
        this.StatusText = step.StatusText;
        this.SetCategory(step.GetCategory());
        this.SetSummary(step.GetSummary());

        this.SetTotalSteps(step.GetTotalSteps());
        this.SetCompletedSteps(step.GetCompletedSteps());
        this.SetFailedSteps(step.GetFailedSteps());
        this.SetPendingSteps(step.GetPendingSteps());
        this.SetSkippedSteps(step.GetSkippedSteps());
        this.SetRunningSteps(step.GetRunningSteps());

        this.CreatedBy = step.CreatedBy;
        this.Counter = step.Counter;

        // Runs after all copies so the derived status reflects the copied flags and counts before
        // any notification goes out.
        StatusCond();

        // Nineteen property-name keys; each name found through StringTable.aip gets one
        // PropertyChanged event, which refreshes bound views in one batch after the state is fully
        // set.
        int[] s = new int[]
        {
            -20706935, -20706818, -20706836, -20706864, -20706880,
            -20706767, -20706779, -20706798, -20706804, -20706691,
            -20706712, -20706751, -20706651, -20706672, -20706688,
            -20706576, -20706589, -20677684, -20706605
        };
        foreach (int id in s)
            NotifyChanges(StringTable.aip(id));
    }
}
#endregion
